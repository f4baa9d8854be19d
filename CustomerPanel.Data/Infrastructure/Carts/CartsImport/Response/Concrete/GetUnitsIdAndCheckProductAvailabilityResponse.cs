/*
 * Immutable pair of lookup results: a nullable int for each ProductIdWithUnit key, and a bool for
 * each int product key.
 */
using CustomerPanel.Data.DatabaseAdditionalTypes;
using System.Collections.Generic;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class GetUnitsIdAndCheckProductAvailabilityResponse
    {
        /// <summary>
        /// Both dictionaries are stored by reference, not copied, so changes made through another
        /// reference to them show up here.
        /// </summary>
        public GetUnitsIdAndCheckProductAvailabilityResponse(IReadOnlyDictionary<ProductIdWithUnit, int?> unitsResult,
            IReadOnlyDictionary<int, bool> productAvailability)
        {
            UnitResults = unitsResult;
            ProductAvailabilityResult = productAvailability;
        }

        public IReadOnlyDictionary<ProductIdWithUnit, int?> UnitResults { get; }
        public IReadOnlyDictionary<int, bool> ProductAvailabilityResult { get; }
    }
}
