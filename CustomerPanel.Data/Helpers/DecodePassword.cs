/*
 * Decodes a hex string two characters per byte, reading the resulting bytes as windows-1250 text.
 * Each byte has 27 subtracted modulo 256 and is then XORed with 181. For example, "1B" is 27,
 * (256+27-27)%256 is 0, and 0^181 gives byte 181.
 */
using System;
using System.Text;

namespace CustomerPanel.Data.Helpers
{
    public static class DecodePassword
    {
        public static string DecodeString(string encodePassword)
        {
            var buffer = new byte[encodePassword.Length/2];
            int j;
            for (j = 0; j < encodePassword.Length; j += 2)
            {
                buffer[j/2] = Convert.ToByte((256 + HexStringToBase10Int(encodePassword.Substring(j, 2)) - 27)%256 ^ 181);
            }
            var finalString = Encoding.GetEncoding("windows-1250").GetString(buffer);

            return finalString;
        }

        private static int HexStringToBase10Int(string hex)
        {
            try
            {
                return Convert.ToInt32(hex, 16);
            }
            catch
            {
                // A pair that is not valid hex becomes 0 instead of throwing.
                return 0;
            }
        }
    }
}
