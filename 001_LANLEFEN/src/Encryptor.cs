using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace LANLEFEN
{
    /// <summary>
    /// Turns Base64 AES ciphertext back into UTF-8 text. Used for the configuration password.
    /// </summary>
    public class Encryptor
    {
        /// <summary>
        /// PBKDF2 with a fixed salt, so the same phrase always gives the same 16-byte (AES-128)
        /// key.
        /// </summary>
        private static byte[] GetHashKey(string hashKey)
        {
            UTF8Encoding encoder = new UTF8Encoding();
            string sha = "I am a nice little salt";
            byte[] sh = encoder.GetBytes(sha);
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(hashKey, sh);
            return rfc.GetBytes(16);
        }

        private static string Decrypt(byte[] key, string encryptedString)
        {
            AesManaged tdes = new AesManaged();
            // Text that is not valid Base64 throws FormatException here. Configuration.Password
            // catches it and returns "".
            var decrypted = Convert.FromBase64String(encryptedString);

            tdes.Key = key;
            // The same 16 bytes serve as the IV, so the ciphertext must have been produced with
            // that IV.
            tdes.IV = key;
            using (var cipherStream = new MemoryStream())
            {
                using (var tdesStream = new CryptoStream(cipherStream, tdes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    tdesStream.Write(decrypted, 0, decrypted.Length);
                    tdesStream.Flush();
                    // Close writes the final padded block. The stream must only be read after
                    // this, or the last block is missing.
                    tdesStream.Close();
                    var result = cipherStream.ToArray();
                    return Encoding.UTF8.GetString(result, 0, result.Length);
                }
            }
        }

        internal static string Decrypt(string encryptedString)
        {
            byte[] k = Encryptor.GetHashKey("<ENCRYPTION_KEY>");
            return Decrypt(k, encryptedString);
        }
    }
}
