/*
 * Contract for both hashing overloads, registered for dependency injection in place of the
 * concrete class.
 */
namespace Solrivel.Encryption
{
    public interface IEncryptionBL
    {
        string MD5Hash(string strVal);
        string MD5Hash(string salt , string password);
    }
}
