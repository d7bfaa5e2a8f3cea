/*
 * Decrypts Base64 AES ciphertext with a 16-byte key derived through Rfc2898DeriveBytes from a
 * fixed passphrase and salt; Configuration uses it to read the stored password.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace LANLEFEN
{
    public class Encryptor
    {
        private static byte[] GetHashKey(string hashKey)
        {
            UTF8Encoding encoder = new UTF8Encoding();
            string salt = "I am a nice little salt";
            byte[] saltBytes = encoder.GetBytes(salt);
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(hashKey, saltBytes);
            // Sixteen bytes give a 128-bit AES key, derived with the default Rfc2898DeriveBytes
            // iteration count.
            return rfc.GetBytes(16);
        }

        private static string Decrypt(byte[] key, string encryptedString)
        {
            AesManaged decryptor = new AesManaged();
            var encryptedData = Convert.FromBase64String(encryptedString);

            decryptor.Key = key;
            decryptor.IV = key;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, decryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(encryptedData, 0, encryptedData.Length);
                    cs.Flush();
                    // Closing the CryptoStream writes the final padded block into the memory
                    // stream, so ToArray must come after Close.
                    cs.Close();
                    var result = ms.ToArray();
                    return Encoding.UTF8.GetString(result, 0, result.Length);
                }
            }
        }

        /// <summary>
        /// Text that is not valid Base64, or that fails the padding check, throws here;
        /// Configuration.Password catches this.
        /// </summary>
        internal static string Decrypt(string encryptedString)
        {
            byte[] key = Encryptor.GetHashKey("<ENCRYPTION_KEY>");
            return Decrypt(key, encryptedString);
        }
    }
}
