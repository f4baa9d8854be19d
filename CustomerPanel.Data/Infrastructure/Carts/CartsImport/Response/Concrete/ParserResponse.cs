/*
 * Outcome of parsing a whole CSV input: either an Ok status with the parsed lines, or a non-Ok
 * status with no lines.
 */
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
using System;
using System.Collections.Generic;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class ParserResponse
    {
        public ParserResponse(List<ParsedLineOutput> parsedLines)
        {
            _parsedLines = parsedLines;
            CsvParserResponseEnum = CsvParserResponseEnum.Ok;
        }

        /// <summary>
        /// Only for failures. Passing Ok throws, because an Ok response built this way would have
        /// no line list behind ParsedLines.
        /// </summary>
        public ParserResponse(CsvParserResponseEnum csvParserResponseEnum)
        {
            if (csvParserResponseEnum == CsvParserResponseEnum.Ok)
            {
                throw new Exception("Can not crate parser response with this constructor!");
            }

            CsvParserResponseEnum = csvParserResponseEnum;
        }

        public CsvParserResponseEnum CsvParserResponseEnum { get; private set; }
        private readonly List<ParsedLineOutput> _parsedLines;

        /// <summary>
        /// Returns a read-only wrapper over the list given to the constructor. For any non-Ok
        /// status it throws a general Exception instead.
        /// </summary>
        public IList<ParsedLineOutput> ParsedLines
        {
            get
            {
                if (CsvParserResponseEnum == CsvParserResponseEnum.Ok)
                {
                    return _parsedLines.AsReadOnly();
                }

                throw new Exception(
                    "Can not get parsed lines while perser response enum is different than \"OK\"!");
            }
        }
    }
}
