/*
 * Hashes a string's ASCII bytes with MD5 and returns the digest as text; the salted overload
 * prepends the salt and delegates to the unsalted one.
 */
using System.Security.Cryptography;
using System.Text;

namespace Solrivel.Encryption
{
    public class EncryptionBL: IEncryptionBL
    {
        public EncryptionBL()
        {
        }

        public string MD5Hash(string strVal)
        {
            var strByte = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(strVal));
            var strBuild = new StringBuilder();

            for (var byteInd = 0; byteInd < strByte.Length; byteInd++)
            {
                // Each byte is written in decimal without padding, so bytes 7 and 200 give "7200".
                strBuild.Append(strByte[byteInd].ToString());
            }
            return strBuild.ToString();
        }

        public string MD5Hash(string salt,string password)
        {
            // Salt comes first: salt "ab" with password "c" hashes exactly like MD5Hash("abc").
            var computePwd = string.Format("{0}{1}", salt, password);
            return MD5Hash(computePwd);
        }
    }
}
