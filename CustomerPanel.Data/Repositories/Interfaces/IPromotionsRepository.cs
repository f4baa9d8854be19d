/*
 * Provides the asynchronous promotion queries: a paged list found by search text, and the details
 * of one promotion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Model;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IPromotionsRepository
    {
        Task<object> GetPromotionList(byte languageId, int customerId, int contactId, string searchText, int skip, int take, bool getFilter, bool updateFilter);

        /// <summary>
        /// Takes one filter string with a flag for each field it applies to (name, code, producer,
        /// description, brand), plus group, brand, warehouse and Feature filters, and take is
        /// nullable while skip is not.
        /// </summary>
        Task<object> GetPromotionDetails(byte languageId, int customerId, int promotionId, int groupId, string filter,
            bool isNameFiltered, bool isCodeFiltered, bool isProducerFiltered, bool isDescriptionFiltered,
            bool isBrandFiltered, int brandId, int warehouseId, bool onlyAvailable, bool filterInGroup,
            List<Feature> features, List<Feature> attributes, int skip, int? take, bool getFilter, bool updateFilter);
    }
}
