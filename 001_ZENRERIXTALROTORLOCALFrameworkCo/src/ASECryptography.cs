/*
 * Encrypts and decrypts UTF-8 text with AES, deriving both the key and the IV from a single salt
 * string, and passes ciphertext around as Base64. Both methods pad the salt the same way and read
 * the key and then the IV from the same Rfc2898DeriveBytes stream, so text encrypted with a given
 * salt decrypts only with that same salt. Neither method throws: any failure returns an empty
 * string, which is also what decrypting an encrypted empty string returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// Has only static methods and keeps no state between calls.
    /// </summary>
    public class ASECryptography
    {
        public static string Encrypt(string dataToEncrypt, string salt)
        {
            string encryptStr = "";

            try
            {

                // Right-pads the salt with '0' up to 16 characters and leaves longer salts
                // unchanged; for example "abc" becomes "abc" followed by thirteen zeros. A null
                // salt throws here, and the method then returns an empty string.
                for (int idx = salt.Length; idx < 16; idx ++ )
                {
                    salt = salt + "0";
                }

                AesManaged aes = new AesManaged();
                // These bytes are the Rfc2898DeriveBytes salt, and the padded string is also its
                // password, so the salt string alone fixes everything that is derived.
                byte[] iv = new UTF8Encoding().GetBytes(salt);
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(salt,  iv);

                // The key takes the first 16 derived bytes and the IV the next 16, which gives
                // AES-128; Decrypt reads them in the same order, otherwise the two would swap.
                aes.Key = key.GetBytes(16);
                aes.IV = key.GetBytes(16);

                aes.BlockSize = 128;

                using (MemoryStream memory = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memory, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] dataToEncryptBytes = UTF8Encoding.UTF8.GetBytes(dataToEncrypt);

                        cryptoStream.Write(dataToEncryptBytes, 0, dataToEncryptBytes.Length);
                        // Writes the final block with its padding; without this step the last
                        // partial block never reaches the MemoryStream.
                        cryptoStream.FlushFinalBlock();
                        cryptoStream.Close();

                        // Closing the CryptoStream also closed the MemoryStream, but ToArray still
                        // returns its bytes; 5 input bytes become one 16-byte block, which is 24
                        // Base64 characters.
                        encryptStr = Convert.ToBase64String(memory.ToArray());

                        return encryptStr;

                    }
                       

                }
            }
            catch (Exception)
            {

            }

            return encryptStr;
         
        }

        public static string Decrypt(string encryptedString, string salt)
        {
            string decryptStr = "";
          
            try
            {

                for (int idx = salt.Length; idx < 16; idx++)
                {
                    salt = salt + "0";
                }

                AesManaged aes = new AesManaged();

                // A string that is not valid Base64 throws here, and the outer catch turns that
                // into an empty result.
                byte[] source = Convert.FromBase64String(encryptedString);
                
                byte[] iv = new UTF8Encoding().GetBytes(salt);
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(salt,  iv);

                aes.Key = key.GetBytes(16);
                aes.IV = key.GetBytes(16);
                aes.BlockSize = 128;

                using (MemoryStream memory = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memory, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        try
                        {
                            cryptoStream.Write(source, 0, source.Length);
                            // Flush does not finish decryption; Close does, and a padding check
                            // that fails throws from Close into the catch below.
                            cryptoStream.Flush();
                            cryptoStream.Close();
                        }
                        catch
                        {
                            // A wrong salt or corrupt data fails the padding; nothing of it is
                            // returned.
                            return decryptStr;
                        }

                        byte[] resultBytes = memory.ToArray();

                        // The decrypted bytes are read back as UTF-8, which matches how Encrypt
                        // encoded them.
                        return UTF8Encoding.UTF8.GetString(resultBytes, 0, resultBytes.Length);
                    }

                }
            }
            catch (Exception)
            {

            }

            return decryptStr;      

        }
    }
}
