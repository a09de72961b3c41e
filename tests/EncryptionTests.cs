using Microsoft.Extensions.DependencyInjection;
using Solrivel.Encryption;
using Solrivel.Encryption.Service;
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void PasswordHashIsASaltedSlowKeyDerivationOverTheWholeText()
    {
        var bl = new ServiceCollection().AddEncryptionService().BuildServiceProvider().GetRequiredService<IEncryptionBL>();
        // PBKDF2-HMAC-SHA256("secret", "salt", 600000 rounds, 32 bytes) as computed by Python's hashlib
        Assert.Equal("4E8F09556C41F135A4981E66811A2C8DCA6ACB5F53F70A4D39678E6304DCC9E2", bl.HashPassword("salt", "secret"));
        Assert.NotEqual(bl.HashPassword("salt1", "secret"), bl.HashPassword("salt2", "secret"));
        Assert.NotEqual(bl.HashPassword("salt", "Café#2026"), bl.HashPassword("salt", "Cafè#2026"));
        Assert.NotEqual(bl.MD5Hash("é"), bl.MD5Hash("è"));
        // MD5("abc") = 90 01 50 98 3c d2 4f b0 d6 96 3f 7d 28 e1 7f 72, each byte as its decimal number
        Assert.Equal("14418015260210791762141506312540225127114", bl.MD5Hash("abc"));
    }
}
