/*
 * Small StreamReader helpers that inspect the next character without consuming it, so a parser can
 * branch on an expected character or on end of stream.
 */
using System.IO;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public static class StreamReaderExtensions
    {
        internal static bool PeekCompare(this StreamReader reader, char c)
        {
            var peek = reader.Peek();
            if (peek == -1)
            {
                return false;
            }

            return peek == c;
        }

        internal static bool PeekEof(this StreamReader reader)
        {
            return reader.Peek() == -1;
        }
    }
}
