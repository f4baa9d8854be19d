/*
 * Runs CsvParser over an in-memory UTF-8 stream. The first test checks the outcome of header
 * validation. The second checks the parse result of each body line, where the separator is taken
 * from the header line. Each parsed line carries its status, source line number, code, quantity,
 * unit, warning flags and extra attribute pairs.
 */
using System.IO;
using System.Linq;
using System.Text;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
using Xunit;

namespace CustomerPanel.Tests
{
    public class CsvParserTests
    {
        private static ParserResponse Parse(string text)
        {
            return new CsvParser().Parse(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Headers match in any letter case and may be quoted. The order must be CODE, QUANTITY,
        /// UNIT, and fewer than three columns is a separate outcome.
        /// </summary>
        [Theory]
        [InlineData("", CsvParserResponseEnum.FileEmpty)]
        [InlineData("CODE;QUANTITY\n", CsvParserResponseEnum.LessThan3Headers)]
        [InlineData("QUANTITY;CODE;UNIT\n", CsvParserResponseEnum.CodeShouldBeFirst)]
        [InlineData("CODE;UNIT;QUANTITY\n", CsvParserResponseEnum.QuantityShouldBeSecond)]
        [InlineData("code;quantity;unit\n", CsvParserResponseEnum.HeadersOkNoProductsToImport)]
        [InlineData("\"CODE\";\"QUANTITY\";\"UNIT\"\n", CsvParserResponseEnum.HeadersOkNoProductsToImport)]
        public void HeadersAreChecked(string text, CsvParserResponseEnum expected)
        {
            Assert.Equal(expected, Parse(text).CsvParserResponseEnum);
        }

        [Fact]
        public void LinesAreParsedWithTheHeaderSeparator()
        {
            // The header uses commas, so the body is split on commas, and the quoted "C,3" stays
            // one code.
            var lines = Parse("CODE,QUANTITY,UNIT\nA1,3,szt\n\n,2,szt\nB2,x,kg\n\"C,3\"\n# comment\nD4,5,kg,Color,Red,Size\n").ParsedLines;

            Assert.Equal(new[] { ParserResultEnum.Ok, ParserResultEnum.LineEmpty, ParserResultEnum.CodeEmpty, ParserResultEnum.CouldNotParseQuantity, ParserResultEnum.Ok, ParserResultEnum.Ok },
                lines.Select(l => l.ParserResultEnum).ToArray());
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, lines.Select(l => l.LineNumber).ToArray());
            Assert.Equal("A1", lines[0].Code);
            Assert.Equal(3.0, lines[0].Quantity);
            Assert.Equal("szt", lines[0].Unit);
            Assert.False(lines[0].QuantityWarning);
            Assert.Equal("C,3", lines[4].Code);
            // A line with only a code gets quantity 1 and both warning flags set.
            Assert.Equal(1.0, lines[4].Quantity);
            Assert.True(lines[4].QuantityWarning);
            Assert.True(lines[4].UnitWarning);
            // After code, quantity and unit, the rest pairs up as name and value. The unpaired
            // trailing "Size" gives no attribute, so only (Color, Red) remains.
            Assert.Equal("Color", lines[5].Attributes.Single().Item1);
            Assert.Equal("Red", lines[5].Attributes.Single().Item2);
        }
    }
}
