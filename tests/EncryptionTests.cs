using Microsoft.Extensions.DependencyInjection;
using Solrivel.Encryption;
using Solrivel.Encryption.Service;
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void PasswordHashJoinsSaltAndPasswordInTheCodesFormat()
    {
        var bl = new ServiceCollection().AddEncryptionService().BuildServiceProvider().GetRequiredService<IEncryptionBL>();
        Assert.Equal(bl.MD5Hash("salt" + "secret"), bl.MD5Hash("salt", "secret"));
        Assert.NotEqual(bl.MD5Hash("salt1", "secret"), bl.MD5Hash("salt2", "secret"));
        // MD5("abc") = 90 01 50 98 3c d2 4f b0 d6 96 3f 7d 28 e1 7f 72, each byte as its decimal number
        Assert.Equal("14418015260210791762141506312540225127114", bl.MD5Hash("abc"));
    }
}
