/*
 * Contract for string hashing, implemented by EncryptionBL.
 */
namespace Solrivel.Encryption
{
    public interface IEncryptionBL
    {
        string MD5Hash(string strVal);
        /// <summary>
        /// Salt comes first, before the password.
        /// </summary>
        string HashPassword(string salt , string password);
    }
}
