using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CustomerPanel.Data.Infrastructure.HashGenerator.Abstract;

namespace CustomerPanel.Data.Infrastructure.HashGenerator.Concrete
{
    public class HashGenerator : IHashGenerator
    {
        //" Hash  niesie specjalne znaki ze względu na bezpieczeństwo wymaga zamiany na inne symbole
        private static readonly IDictionary<char,char> _specialCharReplacement= new Dictionary<char, char>
            {
                { '!', 'a' },
                { '#', 'b' },
                { '$', 'c' },
                { '&', 'd' },
                { '\'', 'e' },
                { '(', 'f' },
                { ')', 'g' },
                { '*', 'h' },
                { '+', 'i' },
                { ',', 'j' },
                { '/', 'k' },
                { ':', 'l' },
                { ';', 'm' },
                { '=', 'n' },
                { '?', 'o' },
                { '@', 'p' },
                { '[', 'r' },
                { ']', 's' }
            };

        /// <summary>
        /// The GUID and current time make each call's input differ, even for the same company and
        /// worker.
        /// </summary>
        public string GenerateHash(string company, string worker)
        {
            var newGuid = Guid.NewGuid();
            var text = String.Join("", company, worker, newGuid.ToString(), DateTime.Now.ToString());
            var hash =ComputeHash(text);
            return ReplaceHashSpecialChar(hash);
        }


        /// <summary>
        /// With no salt given, a random 4 to 7 non-zero bytes are used; Random.Next's upper bound
        /// is exclusive. The salt is appended both to the hashed input and to the output.
        /// </summary>
        private string ComputeHash(string plainText, byte[] saltBytes = null)
        {
            if (saltBytes == null)
            {
                const int saltMinSize = 4;
                const int saltMaxSize = 8;
                saltBytes = new byte[new Random().Next(saltMinSize, saltMaxSize)];
                new RNGCryptoServiceProvider().GetNonZeroBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            var plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (var i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            // Append salt bytes to the resulting array.
            for (var i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];


            // The output is 32 SHA-256 bytes plus the salt. For example, 32 + 5 = 37 bytes, which
            // Base64 turns into 52 characters.
            var hash = new SHA256Managed();

            // Compute hash value of our plain text with appended salt.
            var hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            var hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            var hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }

        /// <summary>
        /// Each mapped character is swapped one for one, so the length does not change. Base64
        /// yields only '+', '/' and '='; of these, only '/' becomes 'k' here, while '+' and '=' map
        /// to 'i' and 'n', which can also occur naturally. Because several inputs can give the same
        /// output, the result cannot be decoded back.
        /// </summary>
        private string ReplaceHashSpecialChar(string hash)
        {
            var hashChars = hash.ToArray();

            for (var position = 0; position < hashChars.Count(); position++)
            {
                
                if (_specialCharReplacement.ContainsKey(hashChars[position]))
                {
                    hashChars[position] = _specialCharReplacement[hashChars[position]];
                }
            }

            return String.Join("", hashChars);
        }
    }
}
