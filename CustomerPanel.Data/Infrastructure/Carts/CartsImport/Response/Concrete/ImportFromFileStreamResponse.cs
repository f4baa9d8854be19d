/*
 * Result of importing from a file stream: either a whole-input failure status, or a per-line
 * summary with flags for imports, errors and warnings.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class ImportFromFileStreamResponse
    {
        /// <summary>
        /// Failure form. It reports an error, no imported product, no warning and an empty line
        /// list, so callers can read LineSummary without a null check.
        /// </summary>
        public ImportFromFileStreamResponse(CsvParserResponseEnum responseEnum)
        {
            ResponseEnum = responseEnum;

            AtLeastOneProductImported = false;
            LineSummary = new List<LineWarningsEndErrors>();
            AtLeastOneError = true;
            AtLeastOneWarning = false;
        }

        /// <summary>
        /// Success form. ResponseEnum is fixed to Ok, and the three flags are taken as given rather
        /// than derived from the lines, so the caller must keep them consistent with the list.
        /// </summary>
        public ImportFromFileStreamResponse(IList<LineWarningsEndErrors> lineWarningsEndErrors, bool atLeastOneProductImported,
            bool atLeastOneError, bool atLeastOneWarning)
        {
            ResponseEnum = CsvParserResponseEnum.Ok;
            LineSummary = lineWarningsEndErrors;
            AtLeastOneProductImported = atLeastOneProductImported;
            AtLeastOneError = atLeastOneError;
            AtLeastOneWarning = atLeastOneWarning;
        }

        public CsvParserResponseEnum ResponseEnum { get; private set; }
        public IList<LineWarningsEndErrors> LineSummary { get; private set; }
        public bool AtLeastOneProductImported { get; private set; }
        public bool AtLeastOneError { get; private set; }
        public bool AtLeastOneWarning { get; private set; }
    }
}
