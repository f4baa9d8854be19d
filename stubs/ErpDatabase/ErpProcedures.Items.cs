// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of the article catalogue
// (lists, group tree, warehouses, feature classes, filter profiles), of one article (details, units, unit converter,
// prices and stock) and of promotions. Prices are the seeded net prices per unit (a unit without its own price costs
// Numerator/Denominator base units), stock is the seeded base-unit stock of the warehouse asked (0: all warehouses);
// an article is in a customer's price list when it has a price and is not hidden from that customer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Model;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Article list

        /// <summary>A page (take + 1 rows, for "more") of the articles of a group (and its subgroups), filtered by
        /// warehouse stock and features; the second and third sets say whether the group may be browsed.</summary>
        public ErpResult GetArticleList(List<ResultIds> ids, int customerId, int contactId, byte cartId, int groupId, int warehouseId,
            bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take,
            bool? calculateDiscount, int? customerGroupId)
        {
            return CatalogueList(CatalogueArticles(customerId).Where(a => groupId == 0 || CatalogueGroupIds(groupId).Contains(Int(a["GroupId"]))),
                customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, features, skip, take);
        }

        /// <summary>As GetArticleList over the articles the search index found (in its order); the group narrows them
        /// only when filterInGroup is set.</summary>
        public ErpResult GetFilteredArticleList(List<ResultIds> ids, int customerId, int contactId, byte cartId, int groupId, int warehouseId,
            bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take,
            bool? calculateDiscount, int? customerGroupId)
        {
            var found = CatalogueFound(ids, CatalogueArticles(customerId))
                .Where(a => !filterInGroup || groupId == 0 || CatalogueGroupIds(groupId).Contains(Int(a["GroupId"])));
            return CatalogueList(found, customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, features, skip, take);
        }

        /// <summary>The subgroups of a group (0: the top groups, or those of the default group) and the path to it.</summary>
        public ErpResult GetTree(byte languageId, int customerId, int groupId, int? defaultTwrGroup)
        {
            var parent = groupId == 0 ? defaultTwrGroup ?? 0 : groupId;
            var groups = _data.Table("articleGroups");
            var children = groups.Where(g => Int(g["ParentId"]) == parent).Select(g => Row("Id", g["Id"], "Name", g["Name"], "ParentId", g["ParentId"],
                "HasChildren", groups.Any(c => Int(c["ParentId"]) == Int(g["Id"]))));
            var path = new List<Dictionary<string, object>>();
            for (var group = groups.FirstOrDefault(g => Int(g["Id"]) == parent); group != null; group = groups.FirstOrDefault(g => Int(g["Id"]) == Int(group["ParentId"])))
                path.Insert(0, Row("Id", group["Id"], "Name", group["Name"], "ParentId", group["ParentId"]));
            return ErpResult.Sets(children.ToList(), path);
        }

        /// <summary>The warehouses; the one of the customer's configuration is marked as default.</summary>
        public ErpResult GetWarehouses(int customerId)
        {
            var configured = _data.Table("customerConfigurations").Where(c => Int(c["CustomerId"]) == customerId).Select(c => Int(c["WarehouseId"])).FirstOrDefault();
            return ErpResult.Sets(_data.Table("warehouses").Select(w => Row("Id", w["Id"], "Code", w["Code"], "Name", w["Name"], "IsDefault", Int(w["Id"]) == configured)));
        }

        /// <summary>The feature classes (parameter type 1) that articles use (only available: articles in stock); none
        /// when the configuration hides features.</summary>
        public ErpResult GetClassesParameters(byte languageId, bool onlyAvailable, bool? showFeatures)
        {
            if (showFeatures == false)
                return ErpResult.Sets(new Dictionary<string, object>[0]);
            var used = _data.Table("articles").Where(a => !onlyAvailable || CatalogueStock(a, 0) > 0)
                .SelectMany(CatalogueFeatures).Select(f => Int(f["ClassId"])).ToList();
            return ErpResult.Sets(_data.Table("featureClasses").Where(c => used.Contains(Int(c["ClassId"])))
                .Select(c => Row("Id", c["ClassId"], "ClassId", c["ClassId"], "Name", c["Name"], "Type", 1)));
        }

        /// <summary>The values of a feature class found on the articles (parameter type 1; other types have none).</summary>
        public ErpResult GetValuesParameter(byte languageId, byte parameterType, int parameterClassId)
        {
            var values = parameterType != 1 ? new List<string>() : _data.Table("articles").SelectMany(CatalogueFeatures)
                .Where(f => Int(f["ClassId"]) == parameterClassId).Select(f => (string)f["Value"]).Distinct().OrderBy(v => v).ToList();
            return ErpResult.Sets(values.Select(v => Row("ClassId", parameterClassId, "Value", v)));
        }

        #endregion

        #region Filter profiles

        /// <summary>Stores a new profile (filterId null) or replaces the contact's profile filterId; its id, or null
        /// when the profile to replace is not the contact's.</summary>
        public int? AddFilterProfile(int? filterId, int customerId, int contactId, byte pageId, string name, XDocument filter, int? customerGroupId)
        {
            var profiles = _data.Table("filterProfiles");
            var profile = filterId.HasValue ? profiles.FirstOrDefault(p => Int(p["Id"]) == filterId.Value && CatalogueOwns(p, customerId, contactId)) : null;
            if (filterId.HasValue && profile == null)
                return null;
            if (profile == null)
                profiles.Add(profile = Row("Id", _data.NextId("filterProfiles", "Id"), "CustomerId", customerId, "ContactId", contactId, "CustomerGroupId", customerGroupId));
            profile["PageId"] = (int)pageId;
            profile["Name"] = name;
            profile["Filter"] = filter == null ? null : filter.ToString();
            profile["IsGlobal"] = filter != null && filter.Descendants().Any(e => e.Name.LocalName == "IsGlobalFilter" && (string)e == "true");
            return Int(profile["Id"]);
        }

        /// <summary>A profile of the page: by id (the contact's own, or a global one of the customer when isDefaultGlobal
        /// is 1), else the contact's latest (isDefaultGlobal 0 or null) or the customer's latest global one (1).</summary>
        public ErpResult GetFilterProfile(byte languageId, int customerId, int contactId, byte pageId, int? filterId, bool controlDate, int? isDefaultGlobal)
        {
            var global = isDefaultGlobal == 1;
            var profile = _data.Table("filterProfiles")
                .Where(p => Int(p["CustomerId"]) == customerId && Int(p["PageId"]) == pageId && (filterId == null || Int(p["Id"]) == filterId.Value))
                .Where(p => global ? Bool(p["IsGlobal"]) : Int(p["ContactId"]) == contactId || (filterId != null && Bool(p["IsGlobal"])))
                .OrderByDescending(p => Int(p["Id"])).FirstOrDefault();
            return ErpResult.Sets(profile == null ? new Dictionary<string, object>[0]
                : new[] { Row("Id", profile["Id"], "Name", profile["Name"], "Filter", profile["Filter"], "IsGlobal", profile["IsGlobal"]) });
        }

        /// <summary>The contact's profiles of the page and the customer's global ones.</summary>
        public ErpResult GetFilterProfiles(int customerId, int contactId, byte pageId)
        {
            return ErpResult.Sets(_data.Table("filterProfiles")
                .Where(p => Int(p["CustomerId"]) == customerId && Int(p["PageId"]) == pageId && (Int(p["ContactId"]) == contactId || Bool(p["IsGlobal"])))
                .Select(p => Row("Id", p["Id"], "Name", p["Name"], "IsGlobal", p["IsGlobal"], "IsOwn", Int(p["ContactId"]) == contactId)));
        }

        public bool RemoveFilterProfile(int filterId)
        {
            return _data.Table("filterProfiles").RemoveAll(p => Int(p["Id"]) == filterId) > 0;
        }

        #endregion

        #region One article

        /// <summary>An article in a unit: the article row (price and stock of the unit and warehouse), its features,
        /// images and the flags: haveAccess (set 9), IsAccessible and ItemExistsInCurrentPriceList (set 10),
        /// DiscountPermission (set 11). An unknown article gives an empty first set and false flags.</summary>
        public ErpResult GetArticleDetails(byte languageId, int articleId, int customerId, int contactId, byte cartId, short unitNo, int? warehouseId,
            List<Feature> features, int? defaultWarehouseId)
        {
            var article = FindArticle(articleId);
            var visible = article != null && CatalogueVisible(article, customerId);
            var inPriceList = visible && CatalogueInPriceList(article, unitNo);
            var rows = new List<Dictionary<string, object>>();
            if (article != null)
            {
                var row = CatalogueRow(article, unitNo, warehouseId ?? defaultWarehouseId ?? 0, true);
                row["Manufacturer"] = article["Producer"] ?? "";
                row["ManufacturerUrl"] = "";
                row["Description"] = article["Description"];
                row["ItemExistsInCurrentPriceList"] = inPriceList;
                row["QuantityInCart"] = CatalogueInCart(customerId, contactId, cartId, articleId);
                rows.Add(row);
            }
            var classes = _data.Table("featureClasses");
            var articleFeatures = article == null ? new List<Dictionary<string, object>>() : CatalogueFeatures(article).ToList();
            var images = article == null || article["BinaryDataId"] == null ? new Dictionary<string, object>[0] : new[] { Row("Id", article["BinaryDataId"], "IsDefault", true) };
            return ErpResult.Sets(rows, new Dictionary<string, object>[0],
                articleFeatures.Select(f => Row("PTE_ClassId", f["ClassId"], "PTE_Value", f["Value"])),
                articleFeatures.Select(f => Row("ClassId", f["ClassId"], "Name", classes.Where(c => Int(c["ClassId"]) == Int(f["ClassId"])).Select(c => c["Name"]).FirstOrDefault(), "Value", f["Value"])),
                new Dictionary<string, object>[0], images, new Dictionary<string, object>[0], new Dictionary<string, object>[0],
                new[] { Row("haveAccess", visible) },
                new[] { Row("IsAccessible", visible, "ItemExistsInCurrentPriceList", inPriceList) },
                new[] { Row("DiscountPermission", CatalogueDiscountPermission(customerId, contactId)) },
                new Dictionary<string, object>[0]);
        }

        /// <summary>The units of the articles.</summary>
        public ErpResult GetUnits(byte languageId, List<IntegerDatabase> articleIds)
        {
            return ErpResult.Sets((articleIds ?? new List<IntegerDatabase>()).Select(i => FindArticle(i.Value)).Where(a => a != null)
                .SelectMany(a => CatalogueUnits(a).Select(u => Row("ArticleId", a["Id"], "No", u["No"], "Name", u["Name"], "Numerator", u["Numerator"], "Denominator", u["Denominator"]))));
        }

        /// <summary>An article in another unit: the article row (XL: the base-unit price, which the panel scales by
        /// the unit; Altum: the unit's price), the price parameters of the cart, the discount permission and the
        /// price-list flag (Altum reads it from the first set, XL from the fourth).</summary>
        public ErpResult GetUnitConverter(int customerId, int contactId, byte cartId, int articleId, short unitNo, List<Feature> features, int? warehouseId,
            int? defaultWarehouseId)
        {
            var article = FindArticle(articleId);
            var inPriceList = article != null && CatalogueVisible(article, customerId) && CatalogueInPriceList(article, unitNo);
            var rows = new List<Dictionary<string, object>>();
            if (article != null)
            {
                var row = CatalogueRow(article, unitNo, warehouseId ?? defaultWarehouseId ?? 0, IsAltum);
                row["ItemExistsInCurrentPriceList"] = inPriceList;
                if (IsAltum)
                    row.Remove("PurchasePrice");
                rows.Add(row);
            }
            var parameters = Row("DeliveryMethodId", 0, "PaymentFormId", 0, "PaymentDate", 0, "VatExport", 0, "VatDirection", 0,
                "WarehouseId", warehouseId ?? defaultWarehouseId ?? 0, "QuantityPriceValue", 0);
            return ErpResult.Sets(rows, new[] { parameters }, new[] { Row("DiscountPermission", CatalogueDiscountPermission(customerId, contactId)) },
                new[] { Row("ItemExistsInCurrentPriceList", inPriceList) });
        }

        /// <summary>XL: the article in its base unit with its auxiliary unit, currency, purchase price and stock of the
        /// warehouse (0: the configured one), for the price calculation.</summary>
        public ErpResult GetStockLevelAndCurrency(int customerId, int contactId, int articleId, int warehouseId, List<Feature> features, int? defaultWarehouseId)
        {
            var article = FindArticle(articleId);
            if (article == null)
                return ErpResult.Sets(new[] { Row("ItemExistsInCurrentPriceList", false) });
            var auxiliary = CatalogueUnits(article).FirstOrDefault(u => Int(u["No"]) > 0);
            var row = CatalogueRow(article, (short)(auxiliary == null ? 0 : Int(auxiliary["No"])), warehouseId != 0 ? warehouseId : defaultWarehouseId ?? 0, false);
            row["ItemExistsInCurrentPriceList"] = CatalogueVisible(article, customerId) && CatalogueInPriceList(article, 0);
            row["PurchasePrice"] = CataloguePrice(article, 0);
            return ErpResult.Sets(new[] { row });
        }

        /// <summary>Whether the contact may get discounts (the contact's DiscountPermission).</summary>
        public bool CheckDiscountPermission(int customerId, int contactId, int articleId)
        {
            return CatalogueDiscountPermission(customerId, contactId);
        }

        /// <summary>Altum: price and stock of the article in the unit named (the base unit when none), in the warehouse
        /// (all warehouses when none).</summary>
        public ErpResult GetArticlePricesAndStockLevel(int customerId, int contactId, int articleId, int? warehouseId, List<Feature> features, int customerGroupId, string unit)
        {
            var article = FindArticle(articleId);
            var unitRow = article == null ? null : CatalogueUnits(article).FirstOrDefault(u => string.IsNullOrEmpty(unit) ? Int(u["No"]) == 0 : Same(u["Name"], unit));
            if (unitRow == null)
                return ErpResult.Sets(new[] { Row("ItemExistsInCurrentPriceList", false) });
            var row = CatalogueRow(article, (short)Int(unitRow["No"]), warehouseId ?? 0, true);
            row["ItemExistsInCurrentPriceList"] = CatalogueVisible(article, customerId) && CatalogueInPriceList(article, (short)Int(unitRow["No"]));
            return ErpResult.Sets(new[] { row });
        }

        /// <summary>The prices of the article in the unit named (the base unit when none) and the system currency.</summary>
        public ErpResult GetArticlePrices(int customerId, int contactId, int articleId, string unit, List<Feature> features, int customerGroupId)
        {
            var article = FindArticle(articleId);
            var unitRow = article == null || !CatalogueVisible(article, customerId) ? null
                : CatalogueUnits(article).FirstOrDefault(u => string.IsNullOrEmpty(unit) ? Int(u["No"]) == 0 : Same(u["Name"], unit));
            var prices = unitRow == null ? new Dictionary<string, object>[0] : new[] { Row("ArticleId", articleId, "Unit", unitRow["Name"],
                "NetPrice", CataloguePrice(article, (short)Int(unitRow["No"])), "GrossPrice", CatalogueGross(article, CataloguePrice(article, (short)Int(unitRow["No"]))), "Currency", CatalogueCurrency(article)) };
            return ErpResult.Sets(prices, new[] { Row("SysCurrency", _data.Table("globalConfiguration").Select(g => g["SysCurrency"]).FirstOrDefault()) });
        }

        /// <summary>For each article (and cart position): whether it exists and lies in the default group's tree.</summary>
        public ErpResult CheckPermissionToArticles(List<ArticleWithCartPosition> articlesIds, int? defaultTwrGroup)
        {
            return ErpResult.Sets((articlesIds ?? new List<ArticleWithCartPosition>()).Select(a =>
            {
                var article = FindArticle(a.ArticleId);
                var allowed = article != null && (defaultTwrGroup.GetValueOrDefault() == 0 || CatalogueGroupIds(defaultTwrGroup.Value).Contains(Int(article["GroupId"])));
                return Row("CartPosition", a.CartPosition, "ArticleId", a.ArticleId, "Value", a.ArticleId, "Result", allowed);
            }));
        }

        #endregion

        #region Promotions

        /// <summary>A page (take + 1 rows) of the promotions of the customer that have not ended (only those the index
        /// found, when ids are given).</summary>
        public ErpResult GetPromotionList(List<ResultIds> ids, byte languageId, int customerId, int skip, int take)
        {
            var all = CataloguePromotions(customerId).ToList();
            var promotions = ids == null || ids.Count == 0 ? all
                : ids.OrderBy(i => i.Id).Select(i => all.FirstOrDefault(p => Int(p["Id"]) == i.ResultId)).Where(p => p != null).ToList();
            return ErpResult.Sets(promotions.Skip(skip).Take(take + 1).Select(p => Row("Id", p["Id"], "Name", p["Name"], "Description", p["Description"],
                "EffectiveFrom", Convert.ToDateTime(p["EffectiveFrom"]), "Until", Convert.ToDateTime(p["Until"]), "Cyclic", Int(p["Cyclic"]),
                "ArticlesCount", CataloguePromotionArticles(p, customerId).Count())));
        }

        /// <summary>A promotion: the groups, producers and features of its articles (sets 1-3), its header (set 4) and
        /// a page (take + 1 rows) of its articles at the promotional price (set 5), narrowed like the article list.</summary>
        public ErpResult GetPromotionDetails(List<ResultIds> ids, byte languageId, int customerId, int promotionId, int groupId, int warehouseId,
            bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take, int? defaultWarehouseId)
        {
            var promotion = CataloguePromotions(customerId).FirstOrDefault(p => Int(p["Id"]) == promotionId);
            var articles = promotion == null ? new List<Dictionary<string, object>>() : CataloguePromotionArticles(promotion, customerId).ToList();
            if (ids != null && ids.Count > 0)
                articles = CatalogueFound(ids, articles).ToList();
            var page = CatalogueNarrow(articles.Where(a => groupId == 0 || CatalogueGroupIds(groupId).Contains(Int(a["GroupId"]))), warehouseId, onlyAvailable, features)
                .Skip(skip).Take(take.HasValue ? take.Value + 1 : int.MaxValue).Select(a =>
                {
                    var row = CatalogueRow(a, 0, warehouseId, true);
                    row.Remove("PurchasePrice");
                    var discount = CataloguePromotionDiscount(promotion, a);
                    row["BaseNetPrice"] = row["NetPrice"];
                    row["Discount"] = discount;
                    row["NetPrice"] = Math.Round((decimal)row["NetPrice"] * (100 - discount) / 100, 2);
                    row["GrossPrice"] = CatalogueGross(a, (decimal)row["NetPrice"]);
                    return row;
                }).ToList();
            var header = promotion == null ? new Dictionary<string, object>[0] : new[] { Row("Id", promotion["Id"], "Name", promotion["Name"],
                "Description", promotion["Description"], "EffectiveFrom", Convert.ToDateTime(promotion["EffectiveFrom"]), "Until", Convert.ToDateTime(promotion["Until"])) };
            return ErpResult.Sets(
                _data.Table("articleGroups").Where(g => articles.Any(a => Int(a["GroupId"]) == Int(g["Id"]))).Select(g => Row("Id", g["Id"], "Name", g["Name"])),
                articles.Select(a => (string)a["Producer"]).Distinct().Select(n => Row("Name", n)),
                articles.SelectMany(CatalogueFeatures).Select(f => Row("PTE_ClassId", f["ClassId"], "PTE_Value", f["Value"])),
                header, page, new Dictionary<string, object>[0]);
        }

        #endregion

        #region Catalogue helpers

        /// <summary>The articles of the customer's price list (priced, not hidden from the customer).</summary>
        private IEnumerable<Dictionary<string, object>> CatalogueArticles(int customerId)
        {
            return _data.Table("articles").Where(a => CatalogueVisible(a, customerId) && CataloguePrices(a).Any());
        }

        private static bool CatalogueVisible(Dictionary<string, object> article, int customerId)
        {
            return !((article["HiddenFromCustomers"] as IEnumerable) ?? new object[0]).Cast<object>().Select(Int).Contains(customerId);
        }

        /// <summary>The articles the index found, in the order of its ranks.</summary>
        private static IEnumerable<Dictionary<string, object>> CatalogueFound(List<ResultIds> ids, IEnumerable<Dictionary<string, object>> articles)
        {
            var list = articles.ToList();
            return (ids ?? new List<ResultIds>()).OrderBy(i => i.Id).Select(i => list.FirstOrDefault(a => Int(a["Id"]) == i.ResultId)).Where(a => a != null).Distinct();
        }

        /// <summary>The group and all groups below it.</summary>
        private List<int> CatalogueGroupIds(int groupId)
        {
            var result = new List<int> { groupId };
            for (var i = 0; i < result.Count; i++)
                result.AddRange(_data.Table("articleGroups").Where(g => Int(g["ParentId"]) == result[i]).Select(g => Int(g["Id"])));
            return result;
        }

        private static IEnumerable<Dictionary<string, object>> CatalogueUnits(Dictionary<string, object> article)
        {
            return ((article["Units"] as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>();
        }

        private static IEnumerable<Dictionary<string, object>> CatalogueFeatures(Dictionary<string, object> article)
        {
            return ((article["Features"] as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>();
        }

        private static IEnumerable<Dictionary<string, object>> CataloguePrices(Dictionary<string, object> article)
        {
            return ((article["Prices"] as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>();
        }

        private static bool CatalogueInPriceList(Dictionary<string, object> article, short unitNo)
        {
            return CataloguePrices(article).Any() && CatalogueUnits(article).Any(u => Int(u["No"]) == unitNo);
        }

        /// <summary>The net price of a unit: its own price, else the base price times the base units it holds.</summary>
        private static decimal CataloguePrice(Dictionary<string, object> article, short unitNo)
        {
            var own = CataloguePrices(article).FirstOrDefault(p => Int(p["UnitNo"]) == unitNo);
            if (own != null)
                return Convert.ToDecimal(own["Net"]);
            var basePrice = CataloguePrices(article).Where(p => Int(p["UnitNo"]) == 0).Select(p => Convert.ToDecimal(p["Net"])).FirstOrDefault();
            var unit = CatalogueUnits(article).FirstOrDefault(u => Int(u["No"]) == unitNo);
            return unit == null ? basePrice : basePrice * Convert.ToDecimal(unit["Numerator"]) / Convert.ToDecimal(unit["Denominator"]);
        }

        private static decimal CatalogueGross(Dictionary<string, object> article, decimal net)
        {
            return Math.Round(net * (100 + Convert.ToDecimal(article["Vat"] ?? 0)) / 100, 2);
        }

        private static string CatalogueCurrency(Dictionary<string, object> article)
        {
            return CataloguePrices(article).Select(p => (string)p["Currency"]).FirstOrDefault() ?? "PLN";
        }

        /// <summary>Base-unit stock in a warehouse (0: all warehouses).</summary>
        private static decimal CatalogueStock(Dictionary<string, object> article, int warehouseId)
        {
            return ((article["Stock"] as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>()
                .Where(s => warehouseId == 0 || Int(s["WarehouseId"]) == warehouseId).Sum(s => Convert.ToDecimal(s["Quantity"]));
        }

        /// <summary>Articles in stock (when asked) that carry every feature asked.</summary>
        private static IEnumerable<Dictionary<string, object>> CatalogueNarrow(IEnumerable<Dictionary<string, object>> articles, int warehouseId, bool onlyAvailable, List<Feature> features)
        {
            return articles.Where(a => (!onlyAvailable || CatalogueStock(a, warehouseId) > 0)
                && (features ?? new List<Feature>()).All(f => CatalogueFeatures(a).Any(x => Int(x["ClassId"]) == f.PTE_ClassId && Same(x["Value"], f.PTE_Value))));
        }

        /// <summary>The article in a unit: price of the unit (baseUnitPrice: of the base unit), base-unit stock of the
        /// warehouse, the unit and its ratio, the display settings.</summary>
        private Dictionary<string, object> CatalogueRow(Dictionary<string, object> article, short unitNo, int warehouseId, bool unitPrice)
        {
            var unit = CatalogueUnits(article).FirstOrDefault(u => Int(u["No"]) == unitNo) ?? CatalogueUnits(article).First();
            var net = CataloguePrice(article, unitPrice ? (short)Int(unit["No"]) : (short)0);
            var stock = CatalogueStock(article, warehouseId);
            var precision = _data.Table("globalConfiguration").Select(g => g["Precision"]).FirstOrDefault() ?? 2;
            return Row("Id", article["Id"], "Code", article["Code"], "Name", article["Name"], "GroupId", article["GroupId"], "ImageId", article["BinaryDataId"],
                "Producer", article["Producer"], "Brand", article["Brand"], "NetPrice", net, "GrossPrice", CatalogueGross(article, net),
                "Currency", CatalogueCurrency(article), "Vat", article["Vat"], "StockLevel", stock, "Type", stock > 0 ? 1 : 0, "IsUnitTotal", true,
                "UnitPrecision", 0, "Precision", precision, "BasicUnit", CatalogueUnits(article).Where(u => Int(u["No"]) == 0).Select(u => u["Name"]).FirstOrDefault(),
                "DefaultUnitNo", Int(unit["No"]), "AuxiliaryUnit", unit["Name"], "Numerator", unit["Numerator"], "Denominator", unit["Denominator"],
                "ReverseCharge", 0, "BasePriceNo", 1, "PurchasePrice", net);
        }

        /// <summary>The rows of a list page and the access sets (group unknown: no access).</summary>
        private ErpResult CatalogueList(IEnumerable<Dictionary<string, object>> articles, int customerId, int contactId, byte cartId, int groupId,
            int warehouseId, bool onlyAvailable, List<Feature> features, int skip, int? take)
        {
            var access = groupId == 0 || _data.Table("articleGroups").Any(g => Int(g["Id"]) == groupId);
            var page = CatalogueNarrow(articles, warehouseId, onlyAvailable, features).Skip(skip).Take(take.HasValue ? take.Value + 1 : int.MaxValue)
                .Select(a =>
                {
                    var auxiliary = CatalogueUnits(a).FirstOrDefault(u => Int(u["No"]) > 0);
                    var row = CatalogueRow(a, 0, warehouseId, true);
                    row.Remove("PurchasePrice");
                    row["AuxiliaryUnit"] = auxiliary == null ? null : auxiliary["Name"];
                    row["QuantityInCart"] = CatalogueInCart(customerId, contactId, cartId, Int(a["Id"]));
                    return row;
                }).ToList();
            return ErpResult.Sets(access ? page : new List<Dictionary<string, object>>(), new[] { Row("groupAvailable", access) }, new[] { Row("haveAccess", access) },
                page.Take(take ?? int.MaxValue).SelectMany(r => CatalogueFeatures(FindArticle(Int(r["Id"])))).Select(f => Row("PTE_ClassId", f["ClassId"], "PTE_Value", f["Value"])));
        }

        /// <summary>The base-unit quantity of the article in the contact's cart.</summary>
        private decimal CatalogueInCart(int customerId, int contactId, byte cartId, int articleId)
        {
            return _data.Table("cartItems").Where(i => Int(i["CustomerId"]) == customerId && Int(i["ContactId"]) == contactId && Int(i["CartId"]) == cartId && Int(i["ArticleId"]) == articleId)
                .Sum(i => Convert.ToDecimal(i["Quantity"]));
        }

        private bool CatalogueDiscountPermission(int customerId, int contactId)
        {
            var contact = ContactById(customerId, contactId);
            return contact != null && Bool(contact.ContainsKey("DiscountPermission") ? contact["DiscountPermission"] : null);
        }

        private static bool CatalogueOwns(Dictionary<string, object> profile, int customerId, int contactId)
        {
            return Int(profile["CustomerId"]) == customerId && Int(profile["ContactId"]) == contactId;
        }

        /// <summary>The promotions of the customer (Customers empty: of all) that have not ended.</summary>
        private IEnumerable<Dictionary<string, object>> CataloguePromotions(int customerId)
        {
            return _data.Table("promotions").Where(p => Convert.ToDateTime(p["Until"]) >= DateTime.Now)
                .Where(p => !((p["Customers"] as IEnumerable) ?? new object[0]).Cast<object>().Any() || ((IEnumerable)p["Customers"]).Cast<object>().Select(Int).Contains(customerId));
        }

        /// <summary>The articles of a promotion that the customer may see.</summary>
        private IEnumerable<Dictionary<string, object>> CataloguePromotionArticles(Dictionary<string, object> promotion, int customerId)
        {
            return ((promotion["Articles"] as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>()
                .Select(p => FindArticle(Int(p["ArticleId"]))).Where(a => a != null && CatalogueVisible(a, customerId));
        }

        private static decimal CataloguePromotionDiscount(Dictionary<string, object> promotion, Dictionary<string, object> article)
        {
            return ((IEnumerable)promotion["Articles"]).Cast<Dictionary<string, object>>().Where(p => Int(p["ArticleId"]) == Int(article["Id"]))
                .Select(p => Convert.ToDecimal(p["Discount"])).FirstOrDefault();
        }

        #endregion
    }
}
