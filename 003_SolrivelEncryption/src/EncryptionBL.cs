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
            var strByte = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strVal));
            var strBuild = new StringBuilder();

            for (var byteInd = 0; byteInd < strByte.Length; byteInd++)
            {
                strBuild.Append(strByte[byteInd].ToString());
            }
            return strBuild.ToString();
        }

        /// <summary>
        /// Password hash for storage: PBKDF2 with HMAC-SHA256 over the UTF-8 bytes of
        /// the password (null taken as empty) and salt, as upper-case hex.
        /// </summary>
        public string HashPassword(string salt,string password)
        {
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), Encoding.UTF8.GetBytes(salt), 600000, HashAlgorithmName.SHA256, 32);
            return Convert.ToHexString(hash);
        }
    }
}
