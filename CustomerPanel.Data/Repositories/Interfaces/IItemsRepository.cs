/*
 * Defines the asynchronous data-access contract for articles. It covers article lists and details,
 * saved filter profiles, the group tree, warehouses, units and parameters, unit conversion and
 * price and stock lookups. Every member returns a Task, and several return object or
 * Insight.Database Results sets whose shape the interface leaves open. Many calls take the same
 * context arguments (language, customer, contact, cart and warehouse ids plus a List of Feature),
 * so callers usually carry these values together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Insight.Database;
using System.Xml.Linq;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;
using CustomerPanel.Data.Model;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    /// <summary>
    /// Represents the common API of all items repositories.
    /// </summary>
    public interface IItemsRepository
    {
        /// <summary>
        /// skip is required but take is nullable, and features and attributes are passed as two
        /// separate Feature lists.
        /// </summary>
        Task<IGetArticleListResponse> GetArticleList(
            byte languageId, 
            int customerId,
            int contactId, 
            byte cartId, 
            int groupId, 
            string filter, 
            int warehouseId,
            bool onlyAvailable, 
            bool filterInGroup, 
            List<Feature> features, 
            List<Feature> attributes, 
            int skip, 
            int? take);

        /// <summary>
        /// Details are asked for one unit number of one article, and warehouseId is nullable here,
        /// unlike in GetArticleList.
        /// </summary>
        Task<IGetArticleDetailsResponse> GetArticleDetails(
            byte languageId, 
            int articleId, 
            int customerId,
            int contactId, 
            byte cartId, 
            short unitNo, 
            int? warehouseId,
            List<Feature> features);

        /// <summary>
        /// Both filterId and the returned id are nullable, and the filter itself is passed as an
        /// XDocument.
        /// </summary>
        Task<int?> AddFilterProfile(
            int? filterId, 
            int customerId, 
            int contactId, 
            byte pageId,
            string name, 
            XDocument filter);

        /// <summary>
        /// The Results wrapper holds a single result set, and both id and isDefaultGlobal are
        /// nullable selectors.
        /// </summary>
        Task<Results<object>> GetFilterProfile(
            byte languageId,
            int customerId, 
            int contactId, 
            byte pageId, 
            int? id, 
            int? isDefaultGlobal);

        Task<IEnumerable<object>> GetFilterProfiles(int customerId, int contactId, byte pageId);

        /// <summary>
        /// Needs only the filter id, with no customer or contact, and reports the outcome as a
        /// bool.
        /// </summary>
        Task<bool> RemoveFilterProfile(int filterId);

        /// <summary>
        /// Both result sets of the tree come back in one Results value, each typed as object.
        /// </summary>
        Task<Results<object, object>> GetTree(byte languageId,
            int customerId, 
            int groupId);

        Task<IEnumerable<object>> GetDictionaryCategory(byte languageId, int dictionaryId);

        Task<IEnumerable<object>> GetWarehouses(int customerId, int contactId);

        Task<IEnumerable<object>> GetUnits(byte languageId, IList<int> articleIds);

        /// <summary>
        /// Takes one article id; the list overload covers several.
        /// </summary>
        Task<IEnumerable<object>> GetUnits(byte languageId, int articleId);

        Task<IEnumerable<object>> GetClassesParameters(byte languageId, bool onlyAvailable);

        Task<IEnumerable<object>> GetValuesParameter(byte languageId, byte parameterType, int parameterClassId);
        /// <summary>
        /// quantity defaults to null, so callers may leave it out, while warehouseId must be passed
        /// but may be null.
        /// </summary>
        Task<IGetUnitConverterResponse> GetUnitConverter(
            byte languageId, 
            int customerId, 
            int contactId, 
            byte cartId,
            int articleId, 
            short unitNo, 
            List<Feature> features, 
            int? warehouseId,
            decimal? quantity = null);

        /// <summary>
        /// Takes a list of ProductIdWithUnit pairs and also a separate list of product ids, and
        /// languageId is an int here although other members take a byte.
        /// </summary>
        Task<GetUnitsIdAndCheckProductAvailabilityResponse> GetUnitsIdAndCheckProductAvailability(
            List<ProductIdWithUnit> articleIdsWithUnitName,
            int languageId, 
            List<int> productsId, 
            int customerId,
            int contactId);
        
        /// <summary>
        /// This overload takes every pricing input explicitly, with quantity as a double and many
        /// int switches.
        /// </summary>
        Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(
            int customerId, 
            int contactId,
            int articleId, 
            double quantity,
            int deliveryMethodId,
            short paymentFormId, 
            int paymentDate, 
            int vatExport, 
            string companyUnitPath,
            int withoutKgo, 
            int warehouseId,
            int reverseCharge,
            byte vatDirection,
            int precision,
            int quantityPriceValue,
            int priceCalculatedDiscount,
            List<Feature> features,
            byte languageId);
        
        /// <summary>
        /// This shorter overload names the unit by string and takes an optional warehouse, and
        /// leaves the other pricing inputs out of its signature.
        /// </summary>
        Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(
            int customerId, 
            int contactId,
            int articleId, 
            string unit,
            List<Feature> features,
            int? warehouseId);
    }
}
