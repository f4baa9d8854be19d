/*
 * Provides two independent reversible string encodings. EncryptString and DecryptString XOR UTF-8
 * bytes with a keystream from Random seeded by a fixed constant and wrap the result in Base64.
 * Because the same seed always yields the same stream, applying the XOR a second time undoes it.
 * EncryptAndSave and Decrypt run Rijndael with PKCS7 padding over UTF-16 text, with key and IV
 * derived by PasswordDeriveBytes from a fixed passphrase and salt. Each pair only reverses its own
 * output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CustomerPanel.Data.Helpers
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Seed shared by both XOR methods; the two must use the same value or decoding produces
        /// garbage.
        /// </summary>
        private const int Seed = 21650932;

        #region "Encrypt/Decrypt"

        public static string EncryptString(string value)
        {
            var bytes = new UTF8Encoding().GetBytes(value);
            var xor = new byte[bytes.Length];
            // A new Random(Seed) is created on every call, so an input of n bytes is always XORed
            // with the same first n stream bytes.
            new Random(Seed).NextBytes(xor);
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= xor[i];
            }
            return Convert.ToBase64String(bytes);
        }

        public static string DecryptString(string value)
        {
            // Null gives an empty string instead of throwing, while text that is not Base64 makes
            // Convert.FromBase64String throw a FormatException.
            if (value == null)
                return string.Empty;
            var bytes = Convert.FromBase64String(value);
            var xor = new byte[bytes.Length];
            new Random(Seed).NextBytes(xor);
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= xor[i];
            }
            return new UTF8Encoding().GetString(bytes);
        }

        #endregion

        #region TOKEN_VERIFICATION
        public static string EncryptAndSave(string input)
        {
            // declare the RijndaelManaged object 
            // used to encrypt the data. 
            RijndaelManaged aesAlg = null;

            byte[] encrypted;
            // The input is encoded as UTF-16 (Encoding.Unicode), so Decrypt must decode with the
            // same encoding.
            var inputBytes = System.Text.Encoding.Unicode.GetBytes(input);
            var salt = System.Text.Encoding.ASCII.GetBytes("7");

            // key.GetBytes is called twice in sequence: the first 32 bytes become the 256-bit key
            // and the next 16 become the IV. Decrypt requests them in the same order to get the
            // same pair.
            var key = new PasswordDeriveBytes("PASSPHRASE_PLACEHOLDER", salt);
            // create an RijndaelManaged object 
            // with the specified key and IV. 
            aesAlg = new RijndaelManaged {Padding = PaddingMode.PKCS7};

            // Create an encryptor to perform the stream transform. 
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(key.GetBytes(32), key.GetBytes(16));

            // Create the streams used for encryption. 
            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    csEncrypt.Write(inputBytes, 0, inputBytes.Length);
                    // FlushFinalBlock writes the padded last block into the memory stream before
                    // its bytes are taken.
                    csEncrypt.FlushFinalBlock();
                }

                encrypted = msEncrypt.ToArray();
                msEncrypt.Close();
            }

            // Return the encrypted bytes from the memory stream. 
            return Convert.ToBase64String(encrypted);
        }
        public static string Decrypt(string byteValue)
        {
            // Declare the RijndaelManaged object 
            // used to decrypt the data. 
            RijndaelManaged aesAlg = null;

            byte[] fromEncrypt = Convert.FromBase64String(byteValue);
            var salt = System.Text.Encoding.ASCII.GetBytes("7");

            byte [] bytes;

            var key = new PasswordDeriveBytes("PASSPHRASE_PLACEHOLDER", salt);
            // create an RijndaelManaged object 
            // with the specified key and IV. 
            aesAlg = new RijndaelManaged {Padding = PaddingMode.PKCS7};

            // Create a decryptor to perform the stream transform. 
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(key.GetBytes(32), key.GetBytes(16));

            // Create the streams used for decryption. 
            using (MemoryStream msDecrypt = new MemoryStream(fromEncrypt))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    // Read the decrypted bytes from the decrypting stream  
                    // and place them in a string. 
                    int decryptedByteCount;
                    // The buffer is sized to the ciphertext length, which is never smaller than
                    // the plaintext because PKCS7 padding only adds bytes.
                    bytes = new byte[fromEncrypt.Length];
                    // The returned count, not the buffer length, bounds the decoded text, so the
                    // unused tail of the buffer is excluded.
                    decryptedByteCount = csDecrypt.Read(bytes, 0, bytes.Length);
                    msDecrypt.Close();
                    csDecrypt.Close();
                    return(System.Text.Encoding.Unicode.GetString(bytes, 0, decryptedByteCount));
                }
            }
        }

        #endregion
    }
}
