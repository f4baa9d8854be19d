/*
 * Per-line import report holding the line number, the code and unit read from the line, its
 * warnings, one error value and the final state of each listed product.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class LineWarningsEndErrors
    {
        /// <summary>
        /// The lists are stored by reference as given. A line can carry several warnings but only
        /// one LineErrorEnum value.
        /// </summary>
        public LineWarningsEndErrors(int lineNumber, string code, string unit, IList<LineWarningEnum> warnings,
            LineErrorEnum error, IList<ProductInLineFinalState> productLineFinalStates)
        {
            LineNumber = lineNumber;
            Code = code;
            Unit = unit;
            LineWarnings = warnings;
            LineError = error;
            ProductLineFinalStates = productLineFinalStates;
        }

        public int LineNumber { get; private set; }
        public string Code { get; private set; }
        public string Unit { get; private set; }
        public IList<LineWarningEnum> LineWarnings { get; private set; }
        public LineErrorEnum LineError { get; private set; }
        public IList<ProductInLineFinalState> ProductLineFinalStates { get; private set; }
    }
}
