/*
 * Parses an uploaded cart CSV. The header line is read first to detect the separator and verify
 * the CODE, QUANTITY and UNIT columns. A character state machine then splits the rest of the
 * stream into rows, handling quotes, doubled quotes and comment lines. Each row becomes a
 * ParsedLineOutput with its code, a quantity defaulting to 1, an optional unit and any extra
 * columns as attribute pairs. Whole-file failures, such as an empty file, bad headers or too many
 * rows, are returned as a status instead of lines.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Abstract;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;

    public class CsvParser : ICsvParser
    {
        private const char QuoteChar = '"';

        private const char Comment = '#';

        /// <summary>
        /// Limit on data rows after the header; blank rows count toward it, but comment lines do
        /// not.
        /// </summary>
        private const int MaxRows = 10000;

        #region Interface implementation

        public ParserResponse Parse(Stream fileStream)
        {
            // Rewinds so that a stream the caller has already read is parsed from the start; this
            // needs a seekable stream.
            fileStream.Seek(0, SeekOrigin.Begin);

            // Encoding.Default applies unless a byte order mark says otherwise; disposing the
            // reader also closes the caller's stream.
            using (var streamReader = new StreamReader(fileStream, Encoding.Default, true))
            {
                // Null only when the stream has no characters at all; a file holding just a line
                // break gives an empty header and fails as LessThan3Headers.
                string firstLine = streamReader.ReadLine();
                if (firstLine == null)
                {
                    return new ParserResponse(CsvParserResponseEnum.FileEmpty);
                }

                // The separator is whichever non-alphanumeric character occurs most often in the
                // header row, e.g. "CODE;QUANTITY;UNIT" gives ';'; quotes around the fields do not count. A
                // header with no such character falls back to ';'.
                char separator = DetectSeparator(firstLine);
                // A plain Split ignores quoting, so a separator inside a quoted header still
                // splits it. GetLines later continues on the same reader from the next line.
                var firstRowData = firstLine.Split(separator);


                for (int i = 0; i < firstRowData.Length; i++)
                {
                    // Headers are compared trimmed of spaces and quotes and upper-case, so " code " and "CODE" match CODE.
                    firstRowData[i] = firstRowData[i].Trim().Trim(QuoteChar).ToUpper();
                }

                // Only the first three headers are checked, in order; further header columns are
                // accepted as they are.
                CsvParserResponseEnum headersCheck = CheckHeaders(firstRowData);
                if (headersCheck != CsvParserResponseEnum.Ok)
                {
                    return new ParserResponse(headersCheck);
                }

                // ToList reads the whole remaining stream before the row limit is checked.
                var lines = GetLines(separator, streamReader).ToList();
                if (lines.Count == 0)
                {
                    return new ParserResponse(CsvParserResponseEnum.HeadersOkNoProductsToImport);
                }

                if (lines.Count > MaxRows)
                {
                    return new ParserResponse(CsvParserResponseEnum.FileTooMuchLines);
                }

                var parsedLines = new List<ParsedLineOutput>();
                // Starts at 1 for the header and is raised before each row, so the first data row
                // is 2. Comment lines and line breaks inside quotes are not counted, so later
                // numbers can fall behind the file's line numbers.
                int rowNr = 1;

                foreach (IList<string> lineElements in lines)
                {
                    rowNr++;

                    // ReSharper disable PossibleNullReferenceException
                    string code = lineElements.Count >= 1
                        ? lineElements[0]
                        : null;

                    // ReSharper restore PossibleNullReferenceException

                    if (lineElements.Count < 1)
                    {
                        // A blank line yields an empty field list and lands here.
                        parsedLines.Add(new ParsedLineOutput(ParserResultEnum.LineEmpty, rowNr));
                    }
                    else if (string.IsNullOrWhiteSpace(code))
                    {
                        // Reached when the first field is blank or only spaces, e.g. ";5;pcs".
                        parsedLines.Add(new ParsedLineOutput(ParserResultEnum.CodeEmpty, rowNr));
                    }
                    else
                    {
                        // A quantity counts as entered only when the second field has non-space
                        // text, and a unit likewise for the third field. A missing quantity
                        // becomes 1.0 and a missing unit null, with flags recording both.
                        bool quantityEntered = lineElements.Count >= 2 && !String.IsNullOrWhiteSpace(lineElements[1]);
                        bool unitEntered = lineElements.Count >= 3 && !String.IsNullOrWhiteSpace(lineElements[2]);

                        // TryParse uses the current culture, so whether "1,5" or "1.5" parses
                        // depends on it. An unparsable quantity reports the row with only that
                        // error.
                        double quantity = 0.0;

                        // ReSharper disable PossibleNullReferenceException
                        // ReSharper disable AssignNullToNotNullAttribute
                        if (quantityEntered && !double.TryParse(lineElements[1], out quantity))
                        {
                            parsedLines.Add(new ParsedLineOutput(ParserResultEnum.CouldNotParseQuantity, rowNr));
                            continue;
                        }
                        // ReSharper restore AssignNullToNotNullAttribute
                        // ReSharper restore PossibleNullReferenceException

                        var parsed = new ParsedLineOutput(code, quantityEntered ? quantity : 1.0,
                            // ReSharper disable PossibleNullReferenceException
                            unitEntered ? lineElements[2] : null,
                            // ReSharper restore PossibleNullReferenceException
                            rowNr, !quantityEntered, !unitEntered);

                        if (lineElements.Count <= 3)
                        {
                            parsedLines.Add(parsed);
                        }
                        else
                        {
                            // Fields after the unit are read as name/value pairs:
                            // "A1;2;pcs;Color;Red;Size" adds Color=Red and ignores the lone
                            // "Size". A pair with a blank name or value is skipped.
                            for (int i = 3; i < lineElements.Count; i += 2)
                            {
                                if (i + 1 < lineElements.Count &&
                                    !string.IsNullOrWhiteSpace(lineElements[i]) &&
                                    !string.IsNullOrWhiteSpace(lineElements[i + 1])
                                    )
                                {
                                    parsed.AddAttribute(lineElements[i], lineElements[i + 1]);
                                }
                            }

                            parsedLines.Add(parsed);
                        }
                    }
                }

                return new ParserResponse(parsedLines);
            }
        }

        #endregion

        #region Private methods

        private static char DetectSeparator(string line)
        {
            // Spaces and other punctuation compete too. On a tie the character seen first wins,
            // because GroupBy keeps first-appearance order and OrderByDescending is stable, e.g.
            // "CODE,QUANTITY;UNIT" picks ','.
            var mostFrequent = (line.Where(z => !char.IsLetterOrDigit(z) && z != QuoteChar)
                .GroupBy(z => z)
                .OrderByDescending(z => z.Count()))
                .FirstOrDefault();

            return mostFrequent?.Key ?? ';';
        }

        private static CsvParserResponseEnum CheckHeaders(string[] headers)
        {
            if (headers.Length < 3)
            {
                return CsvParserResponseEnum.LessThan3Headers;
            }

            if (headers[0] != CsvHeaders.Code)
            {
                return CsvParserResponseEnum.CodeShouldBeFirst;
            }

            if (headers[1] != CsvHeaders.Quantity)
            {
                return CsvParserResponseEnum.QuantityShouldBeSecond;
            }

            if (headers[2] != CsvHeaders.Unit)
            {
                return CsvParserResponseEnum.UnitShouldBeThird;
            }

            return CsvParserResponseEnum.Ok;
        }

        /// <summary>
        /// Yields one field list per row. '\r' is ignored outside quotes, so both "\n" and "\r\n"
        /// endings work. '#' starts a comment only as a row's first character; elsewhere it is
        /// plain text.
        /// </summary>
        private IEnumerable<IList<string>> GetLines(char separator, StreamReader reader)
        {
            ParserState state = ParserState.Start;

            var sb = new StringBuilder(1024);
            IList<string> fields = new List<string>();

            int val;
            while ((val = reader.Read()) != -1)
            {
                // Cast to char
                char c = (char)val;

                switch (state)
                {
                    case ParserState.Start:

                        sb.Clear();
                        // A new list for each row keeps rows already yielded intact; 16 is only
                        // the starting capacity, and a row may hold more fields.
                        fields = new List<string>(16); // predicting a max of 16 entries per row..

                        if (c == Comment)
                        {
                            state = ParserState.Comment;
                        }
                        else if (c == separator)
                        {
                            // Empty string
                            fields.Add(string.Empty);
                            state = ParserState.Row;
                        }
                        else if (c == '"')
                        {
                            state = ParserState.QuotedString;
                        }
                        else if (c != '\r')
                        {
                            if (c == '\n')
                            {
                                // A line break at the start of a row yields the empty list, which
                                // Parse reports as LineEmpty.
                                yield return fields;
                            }
                            else
                            {
                                sb.Append(c);
                                state = ParserState.Row;
                            }
                        }

                        break;
                    case ParserState.Row:
                        if (c == separator)
                        {
                            fields.Add(sb.ToString());
                            sb.Clear();
                        }
                        else if (c == '"')
                        {
                            // A quote in the middle of a field switches to quoted mode, and the
                            // quoted text joins the text around it, so a"b;c"d becomes the single
                            // field ab;cd.
                            state = ParserState.QuotedString;
                        }
                        else if (c != '\r')
                        {
                            if (c == '\n')
                            {
                                fields.Add(sb.ToString());
                                yield return fields;
                                state = ParserState.Start;
                            }
                            else
                            {
                                sb.Append(c);
                            }
                        }

                        break;
                    case ParserState.QuotedString:
                        if (c == '"')
                        {
                            // When PeekCompare reports another quote, the pair becomes one literal
                            // quote and the extra Read consumes the second one. Otherwise this
                            // quote closes the quoted part. Separators, '\r' and '\n' inside
                            // quotes are kept as text.
                            if (reader.PeekCompare('"'))
                            {
                                sb.Append('"');
                                // Consume quote
                                reader.Read();
                            }
                            else
                            {
                                state = ParserState.Row;
                            }
                        }
                        else
                        {
                            sb.Append(c);
                        }

                        break;
                    case ParserState.Comment:
                        if (c == '\n')
                        {
                            state = ParserState.Start;
                        }

                        break;
                }
            }

            // A last row without a trailing line break is flushed here; if the stream ends inside
            // an open quote, the pending row is not yielded.
            if (state == ParserState.Row)
            {
                fields.Add(sb.ToString());
                yield return fields;
            }
        }
        #endregion
    }
}
