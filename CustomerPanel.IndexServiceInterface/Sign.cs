/*
 * Computes a signature string for an assembly. Fixed strings are interleaved with the assembly's
 * first name segment, its version and its product name, then hashed with SHA-256 and rendered as
 * 64 characters. The public method only forwards to the nested class.
 */
using System;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;

namespace CustomerPanel.IndexServiceInterface
{
    public static class Sign
    {
        public static string SignCalculate(AssemblyName assembly, Attribute attribute)
        {
            return Sign_Private.SignCalculate(assembly, attribute);
        }

        static class Sign_Private
        {
            static readonly string[] A = new[] {"SALT_PART_1", "SALT_PART_2", "SALT_PART_3", "SALT_PART_4", "SALT_PART_5", "SALT_PART_6"};

            internal static string SignCalculate(AssemblyName assembly, Attribute attribute)
            {
                StringBuilder sb = new StringBuilder();
                byte[] bytes = null;
                using (SHA256 sha256 = SHA256.Create())
                {
                    // The attribute must be an AssemblyProductAttribute; otherwise the as-cast
                    // gives null and reading Product throws. For a name like
                    // CustomerPanel.IndexServiceInterface, only CustomerPanel is hashed.
                    bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(A[0] + A[3] + assembly.Name.Split(new[] {'.'})[0] + A[1] + A[4] + assembly.Version.ToString() + A[2] + (attribute as AssemblyProductAttribute).Product + A[5]));
                }
                foreach (byte b in bytes)
                {
                    // Each byte becomes two characters, high nibble first, looked up in StrArr
                    // rather than in standard hex digits. Byte 0x0A uses indexes 0 and 10, giving
                    // "1A".
                    sb.Append(StrArr[(b >> 4)]).Append(StrArr[(b & 0x0F)]);
                }
                return sb.ToString();
            }

            static readonly string StrArr = "1234567890ABCDEF";
        }
    }
}
