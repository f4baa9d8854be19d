using System.Text;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// XL keeps texts of other languages as UTF-8 bytes in its ANSI (code page 1250) text columns,
    /// so they come back as ANSI characters; these re-encode them in both directions.
    /// </summary>
    public static class AnsiToUnicode
    {
        private static readonly Encoding Ansi = Encoding.GetEncoding(1250);

        private static readonly Encoding Utf8 = new UTF8Encoding(false, true);

        /// <summary>
        /// Reads the ANSI characters of a text back as the UTF-8 bytes they hold. Values that are
        /// not texts (e.g. DBNull) and texts that do not hold UTF-8 are returned unchanged.
        /// </summary>
        public static object ConvertAnsiToUnicode(object text)
        {
            var ansiText = text as string;
            if (ansiText == null)
                return text;

            var bytes = Ansi.GetBytes(ansiText);
            if (Ansi.GetString(bytes) != ansiText)
                return text;

            try
            {
                return Utf8.GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return text;
            }
        }

        /// <summary>
        /// Writes a text as UTF-8 bytes read as ANSI characters, the form in which XL stores it (used
        /// for search phrases).
        /// </summary>
        public static string ConvertUnicodeToAnsi(string text)
        {
            if (text == null)
                return null;

            return Ansi.GetString(Utf8.GetBytes(text));
        }
    }
}
