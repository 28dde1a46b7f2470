using System;
using System.Security.Cryptography;
using System.Text;

namespace Pelleren.DatabaseProvider
{
    /// <summary>
    /// Reads the password stored in gmis.config: Base64 of its UTF-8 bytes encrypted with AES-128
    /// in CBC mode with PKCS7 padding, under the key and IV below (see the README for the openssl
    /// command that makes such a value).
    /// </summary>
    public class Crypt
    {
        private static readonly byte[] key = Convert.FromHexString("50656C6C6572656E4442416363657373");
        private static readonly byte[] iv = Convert.FromHexString("476D6973436F6E666967506173737764");

        /// <summary>
        /// Decrypts a stored value back to the plain password
        /// </summary>
        /// <param name="encrypted">Base64 cipher text</param>
        /// <returns></returns>
        public string Decrypto(string encrypted)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plain = aes.DecryptCbc(Convert.FromBase64String(encrypted), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
