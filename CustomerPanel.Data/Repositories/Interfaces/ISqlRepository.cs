using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Xml.Linq;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Model;
using Insight.Database;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    /// <summary>
    /// Insight.Database generates the implementation of this interface: each method calls the
    /// stored procedure with the same name in the CustomerPanel schema. Renaming a method therefore
    /// changes which procedure is called.
    /// </summary>
    [Sql(Schema = "CustomerPanel")]
    public interface ISqlRepository : IDbConnection, IDbTransaction
    {
        #region Account
        /// <summary>
        /// Insight binds parameters to procedure parameters by name, so renaming any of them breaks
        /// the binding. The two result sets are read in the order listed: first the object rows,
        /// then a bool.
        /// </summary>
        Task<Results<object, bool>> VerifyUser(string customerName, string userName, string password, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Same parameters and result shape as VerifyUser, but a separate procedure runs. Which
        /// password store is checked is decided by the database, not here.
        /// </summary>
        Task<Results<object, bool>> VerifyUserInCustomerPanelPassword(string customerName, string userName, string password, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Takes no password, so the caller must not treat a returned row as proof of
        /// authentication. The result shape matches VerifyUser so the same handling can read both.
        /// </summary>
        Task<Results<object, bool>> GetUser(string customerName, string userName, int? commandTimeout = 600);

        /// <summary>
        /// Returns the first column of the first row as a string.
        /// </summary>
        Task<string> GetCompanyTin(int customerGroupId, int? commandTimeout = 600);
        #endregion

        #region Articles
        #region ArticlesList
        /// <summary>
        /// Procedura zwracająca wszystkie artykuły pogrupowane po kategoriach na zadanym poziomie drzewa kategorii
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="groupId">Id kategorii</param>
        /// <param name="warehouseId">Id magazynu</param>
        /// <param name="onlyAvailable">Czy wyświetlić tylko towary dostępne</param>
        /// <param name="filterInGroup">Filtrowanie wglebione w podkategorie</param>
        /// <param name="features">Filter cechy</param>
        /// <param name="attributes">Filter atrybuty</param>
        /// <param name="skip">Ilość wpisów do ominięcia</param>
        /// <param name="take">Ilość wpisów do wypełnienia</param>
        /// <param name="erpLanguageId">Id języka ERP</param>
        /// <param name="calculateDiscount">Czy pobierać ceny rabatowane</param>
        /// <param name="customerGroupId">Id grupy podmiotów</param>
        /// <param name="defaultTwrGroup">Domyślna grupa dla artykułó</param>
        /// <param name="companyUnitPath">Sciażka jednostki magazynowej usera</param>
        /// <param name="companyUnitId">Id jednostki magazynowej</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="showImages">Czy pokazywać zdjęcia ukrytych produktów</param>
        /// <param name="stockFromWarehouse">Czy pokazywać stan z konkretnego magazynu, czy jako sumę ze wszystkich magazynów</param>
        /// <param name="defaultPageSize">Domyślny rozmiar strony</param>
        /// <param name="isReverseCharge">Czy wykorzystywać odwrotne obciążenie</param>
        /// <param name="reverseChargeVatValue">Wartość VAT dla odwrotnego obciążenia</param>
        Task<Results<ProductsNameDetails, Product, FeatureNameValuesIds, Feature>> GetArticleList(List<ResultIds> ids, int customerId, int contactId, byte cartId, int groupId, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take, int? erpLanguageId = null, bool? calculateDiscount = null, int? customerGroupId = null, int? defaultTwrGroup = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? showImages = null, bool? stockFromWarehouse = null, int? defaultPageSize = null, 
            bool? isReverseCharge = null, decimal? reverseChargeVatValue = null, int? defaultWarehouseId = null, string warehouseName = null, int? quantityPriceValue = null, int? commandTimeout = 600);
        #endregion

        #region ArticleDetails

        /// <summary>
        /// Procedura zwracająca szczegóły wybranego artykułu
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="articleId">Id towaru</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="calculateDiscount">Czy pobierać ceny rabatowane</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="defaultTwrGroup">Domyślna grupa artykułów</param>
        /// <param name="stockFromWarehouse">Stan magazynowy z magazynu</param>
        /// <param name="companyUnitPath">Ścieżka jednostki magazynowej</param>
        /// <param name="companyUnitId">Id wydziału firmy</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="warehouseId">Id magazynu</param>
        /// <param name="unitNo">Id jednostki</param>
        /// <param name="showImages">Czy pokazywać zdjęcia ukrytych produktów</param>
        /// <param name="priceMode">Tryb cen</param>
        /// <param name="features">Filter cechy</param>
        /// <param name="isReverseCharge">Czy wykorzystywać odwrotne obciążenie</param>
        /// <param name="reverseChargeVatValue">Wartość VAT dla odwrotnego obciążenia</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="warehouseName">Nazwa magazynu</param>
        /// <param name="quantityPriceValue">Wartość zdefiniowane na konfiguracji z wyborem progu cenowego</param>
        Task<Results<ArticleDetails, FeatureGroup, Feature, FeatureValue, CartItemFeature, Unit, AttributeWithParent, Price, Image, Parameter, AttributeValue, ParameterValue>> GetArticleDetails(byte languageId, int articleId, int customerId, int contactId, byte cartId, short unitNo, int? warehouseId, List<Feature> features, int? erpLanguageId = null, int? defaultLanguageId = null, bool? calculateDiscount = null, int? customerGroupId = null, int? defaultTwrGroup = null,
            bool? stockFromWarehouse = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? showImages = null, int? priceMode = null, bool? isReverseCharge = null, decimal? reverseChargeVatValue = null, int? defaultWarehouseId = null, string warehouseName = null, int? quantityPriceValue = null, int? commandTimeout = 600);
        #endregion

        #region filter profile
        /// <summary>
        /// Dodaje lub edytuje profil filtrowania
        /// </summary>
        /// <param name="filterId">Id filtra</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="pageId">Id strony</param>
        /// <param name="name">Nazwa filtra</param>
        /// <param name="filter">Lista filtrów</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<int?> AddFilterProfile(int? filterId, int customerId, int contactId, byte pageId, string name, XDocument filter, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Pobiera definicję wskazanego filtra
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="pageId">Id strony</param>
        /// <param name="filterId">Id filtra profilowania</param>
        /// <param name="controlDate">Filtr czy anulować wartość ERPDate</param>
        /// <param name="isDefaultGlobal">Filtr wyznacza czy pokazywać tylko domyślny filtr użytkownika czy także filtr globalny</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<object>> GetFilterProfile(byte languageId, int customerId, int contactId, byte pageId, int? filterId, bool controlDate, int? isDefaultGlobal = null, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Pobiera listę zachowanych profili filtrowania dla wybranej grupy
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="pageId">Id strony</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<IList<FastExpando>> GetFilterProfiles(int customerId, int contactId, byte pageId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Usuwa profil filtrowania
        /// </summary>
        /// <param name="filterId">Id filtra</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<bool> RemoveFilterProfile(int filterId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Categories
        /// <summary>
        /// Procedura pobierająca drzewo kategorii i listę słowników
        /// </summary>
        /// <param name="languageId">Identyfikator języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="groupId">Identyfikator kategorii nadrzędnej</param>
        /// <param name="erpLanguageId">Identyfikator języka erp</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="defaultTwrGroup">Domyślna grupa artykułów</param>
        Task<Results<DictionaryNameValues, DictionaryNameValues>> GetTree(byte languageId, int customerId, int groupId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, int? defaultTwrGroup = null, int? commandTimeout = 600);

        /// <summary>
        /// Pobiera wartości słownikowe, dla wybranego słownika
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="dictionaryId">Id wybranego słownika</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        Task<IList<FastExpando>> GetDictionaryCategory(byte languageId, int dictionaryId, int? erpLanguageId = null, int? commandTimeout = 600);
        #endregion

        #region Warehouse
        /// <summary>
        /// The optional filters go to the procedure as nulls when omitted. Rows come back as
        /// dynamic FastExpando objects, so renaming a column in the procedure silently changes the
        /// property names callers read.
        /// </summary>
        Task<IList<FastExpando>> GetWarehouses(int customerId, int? contactId = null, int? customerGroupId = null, int? companyUnitId = null, bool? stockFromWarehouse = null, int? commandTimeout = 600);
        #endregion

        #endregion

        #region Cart
        #region CartDetails
        /// <summary>
        /// Procedura zwracająca artykuły i informacje na temat opakowania, wagi i wolumenu dla wszystkich artykułów znajdujących się w koszyku
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="documentTypeId">TypId dokumentu</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="onlyItems">Czy wyświetlić tylko pozycję dokumentu</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="erpLanguageId">Identyfikator języka erpu</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="calculateDiscount">Czy pobierać ceny rabatowane</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="companyUnitId">Id jednostki magazynowej</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="stockFromWarehouse">Czy stan pobierać z konkretnego magazynu, czy jako sumę ze wszystkich</param>
        /// <param name="showImages">Czy pokazywać zdjęcia ukrytych produktów</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="warehouseName">Nazwa magazynu</param>
        /// <param name="sysCurrency">Waluta syst</param>
        /// <param name="getDeliveryCost">Czy pobierać koszt dostawy</param>
        /// <param name="aboveAvailableStockLevel">Czy składać zamówienie nawet przy przekroczeniu stanu</param>
        /// <param name="quantityPriceValue">Wartość zdefiniowane na konfiguracji z wyborem progu cenowego</param>
        /// <param name="onlyEntirelyCompletion">Czy u użytkownika zaznaczona jest przyjmowana całymi partiami</param>
        Task<Results<Cart, CartItemDiscount, CartItemPrice, CartItemValue, CartDetails, Unit, CartAlert, CartFeature>> GetCartDetails(List<ResultIds> ids, byte languageId, int customerId, int contactId, int documentTypeId, byte cartId, bool onlyItems, int skip, int take, int? erpLanguageId = null, int? defaultLanguageId = null, bool? calculateDiscount = null, int? customerGroupId = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouse = null, bool? showImages = null, int? defaultWarehouseId = null, string warehouseName = null, string sysCurrency = null, bool? getDeliveryCost = null, int? aboveAvailableStockLevel = null, int? quantityPriceValue = null, bool? onlyEntirelyCompletion = null, int? commandTimeout = 600);

        /// <summary>
        /// Returns a single untyped result set. Callers must know the column layout the procedure
        /// produces, because no model class enforces it.
        /// </summary>
        Task<Results<object>> CheckDiscount(int customerId, int contactId, byte cartId, int? articleId, bool? calculateDiscount, short? unitNo, bool? defaultCalculateDiscount = null, string companyUnitPath = null, int? defaultWarehouseId = null, bool? isReverseCharge = null, int? priceWithoutKgo = null, int? precision = null, int? priceCalculatedDiscount = null, int? quantityPriceValue = null, int? companyUnitId = null, int? commandTimeout = 600);
        #endregion

        #region Add/Remove/Update
        /// <summary>
        /// Procedura dodająca nagłówek dokumentu. Jeśli ustawiony jest jakiś newPaymentFormId to zwróci error
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="warehouseId">Id magazynu</param>
        /// <param name="discountGlobal">Wartość rabatu ogólnego</param>
        /// <param name="discountPaymentForm">Wartość rabatu formy płatności</param>
        /// <param name="fromQuote">Id oferty, z której został utworzony koszyk</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="companyUnitId">Id jednostki magazynowej(oddziału)</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="commandTimeout">Czas po którym komenda nie wykona się (w sek.)</param>
        Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, decimal discountGlobal, decimal discountPaymentForm, int? fromQuote = null, int? customerGroupId = null, int? companyUnitId = null, int? defaultWarehouseId = null, int? commandTimeout = 600);

        /// <summary>
        /// dodaje pozycji do koszyka
        /// </summary>
        /// <param name="languageId">Identyfikator języka</param>
        /// <param name="headerId">Id nagłówka</param>
        /// <param name="itemId">Id pozycji dokumentu</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="articleId">Id towaru</param>
        /// <param name="quantity">Ilosc</param>
        /// <param name="basePriceNo">Numer ceny</param>
        /// <param name="finalPrice">Cena</param>
        /// <param name="vatDirection">Wariant cen</param>
        /// <param name="vatExport">Grupa vat</param>
        /// <param name="currency">Waluta</param>
        /// <param name="discount">Rabat wyliczony</param>
        /// <param name="discountPromotion">Rabat promocyjny</param>
        /// <param name="discountCorrection">Rabat korekcyjny</param>
        /// <param name="promotions">Promocje</param>
        /// <param name="kgoValue">Wielkość KGO</param>
        /// <param name="features">Filter cechy</param>
        /// <param name="fromQuote">OfferId</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="unitDefault">Domyślna jednostka miary</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="defaultTwrGroup">Domyślna grupa artykułów</param>
        /// <param name="isReverseCharge">Czy wykorzystywać odwrotne obciążenie</param>
        /// <param name="commandTimeout">Czas po którym komenda nie wykona się (w sek.)</param>
        /// <param name="description">Opis</param>
        Task<int> AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string vatDirection, byte vatExport, string currency, decimal discount, decimal discountPromotion, decimal discountCorrection, int promotions, decimal? kgoValue, List<Feature> features, int? fromQuote, short unitDefault, string description, int? erpLanguageId = null, int? customerGroupId = null, int? defaultTwrGroup = null, bool? isReverseCharge = null, int? commandTimeout = 600);
        #endregion
        #endregion

        #region Order
        /// <summary>
        /// Procedura zwracająca zamówienia
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="state">Id filtowania po statusie</param>
        /// <param name="dateFrom">Data od</param>
        /// <param name="dateTo">Data do</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<Order, OrdersCountState, DocumentIds>> GetOrderList(List<ResultIds> ids, byte languageId, int customerId, int contactId, int state, DateTime dateFrom, DateTime dateTo, int skip, int take, int? erpLanguageId = null, int? customerGroupId = null, bool isFiltered = false, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca szczegóły zamówienia
        /// </summary>
        /// <param name="languageId">Identyfikator języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="orderId">Identyfikator docelowego zamówienia</param>
        /// <param name="erpLanguageId">Opcjonalny parametr erpLanguageId. Jeśli nie zostanie uzupełniony, to zostanie osatnawiony domyślny język erp</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="getDeliveryCost">Czy pobierać koszt dostawy</param>
        /// <param name="showImages">Czy pokazywać zdjęcia ukrytych produktów</param>
        /// <param name="showCode">Flaga pokazująca wartość znaku wyróznającego</param>
        /// <param name="priceMode">Tryb ceny</param>
        /// <param name="showFeatures">Czy pokazywać atrybuty</param>
        /// <param name="precision">Wartość przeliczania kwoty</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        Task<Results<OrderDetails, OrderItem, Detail, TaxValue, UnitDef, OrderItemFeature, Image, Parameter>> GetOrderDetails(byte languageId, int customerId, int contactId, int orderId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, bool? getDeliveryCost = null, bool? showImages = null, bool? showCode = null, int? priceMode = null, bool? showFeatures = null, int? precision = null, string sysCurrency = null, int? commandTimeout = 600);

        /// <summary>
        /// The bool is read from the first column of the procedure's first result.
        /// </summary>
        Task<bool> RemoveOrder(int customerId, int orderId, int? commandTimeout = 600);

        /// <summary>
        /// The bool is read the same way as in RemoveOrder.
        /// </summary>
        Task<bool> CloseOrder(int customerId, int orderId, int? commandTimeout = 600);

        /// <summary>
        /// Procedura potwierdzająca zamówienie. Jeśli zwraca <para><code>false</code></para>to znaczy, że jest wymagana dodatkowa akcja, 
        /// należy zwrócić kartę sprawy i typ akcji. Jeżeli natomiast jest <code>true</code> to zamówienie zostało 
        ///  przekazane dalej.
        /// </summary>
        ///<param name="customerId">Id podmiotu</param>
        ///<param name="contactId">Id osoby kontaktowej</param>
        /// <param name="orderId">Id zamówienia</param>
        /// <param name="wFL_SupportProcesses">Parametr na temat sposobu wykorzystania procesu w korespondencji drukowej i elektronicznej</param>
        /// <param name="stockFromWarehouse">Czy pokazywać stan z konkretnego magazynu</param>
        Task<bool> ConfirmOrder(int customerId, int contactId, int orderId, int? wFL_SupportProcesses = null, bool? stockFromWarehouse = null, int? commandTimeout = 600);
        #endregion

        #region Classes
        /// <summary>
        /// Procedura zwracająca listę wszystkich miar
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="articleIds">Id ukrytych produktów</param> 
        /// <param name="erpLanguageId">Id języka erpu</param>
        Task<IList<FastExpando>> GetUnits(byte languageId, List<IntegerDatabase> articleIds, int? erpLanguageId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca listę cech
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="showFeatures">Czy pokazywać atrubuty</param>
        Task<IList<FastExpando>> GetClassesParameters(byte languageId, bool onlyAvailable, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, bool? showFeatures = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobierająca wartości parametrów
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="parameterType">Typ atrybutu - cecha/atrybut</param>
        /// <param name="parameterClassId">Id klasy parametrów - cech/atrybutów</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        Task<IList<FastExpando>> GetValuesParameter(byte languageId, byte parameterType, int parameterClassId, int? erpLanguageId = null, int? defaultLanguageId = null, int? commandTimeout = 600);
        #endregion

        #region ErrorMessage
        /// <summary>
        /// Procedura dodająca błędy aplikacji do bazy danych
        /// </summary>
        /// <param name="customerName">Nazwa podmiotu</param>
        /// <param name="contactName">Nazwa osoby kontaktowej</param>
        /// <param name="header">Nagłówek błędu</param>
        /// <param name="stackTrace">StackTrace błędu</param>
        /// <param name="absolutePath">Ścieżka błędu</param>
        /// <param name="timeStamp">Czas wystąpienia błędu</param>
        /// <param name="ipAddress">Adres ip</param>
        /// <param name="browser">Przeglądarka internetowa użytkownika</param>
        Task<int> AddErrorMessage(string customerName, string contactName, string header, string stackTrace, string absolutePath, DateTime timeStamp, string ipAddress, string browser, int? commandTimeout = 600);
        #endregion

        #region Header Parameters
        /// <summary>
        /// Procedura pobiera parametry dla nagłówka
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        /// <param name="tolerance">Tolerancja</param>
        /// <param name="priceMode">Tryb cen</param>
        Task<Results<HeaderParameters, Parameter, string, CompanyUnit, TwrType>> GetHeaderParameters(int customerId, int contactId, int? customerGroupId = null, string sysCurrency = null, int? tolerance = null, int? priceMode = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobiera dane niezbędne do konwertowania jednostek miar
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="articleId">Id towaru</param>
        /// <param name="unitNo">Typ ceny</param>
        /// <param name="features">Filter cechy</param>
        /// <param name="warehouseId">Id magazynu</param>
        /// <param name="calculateDiscount">Czy pobierać ceny rabatowane</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="quantity">Ilość towaru</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="companyUnitPath">Ścieżka jednostki magazynu</param>
        /// <param name="companyUnitId">Jednostka magazynowa</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="stockFromWarehouse">Czy stan pobierać ze wskazanego magazynu czy jako sumę ze wszystkich magazynów</param>
        /// <param name="isReverseCharge">Czy wykorzystywać odwrotne obciążenie</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="warehouseName">Nazwa magazynu</param>
        /// <param name="quantityPriceValue">Wartość zdefiniowane na konfiguracji z wyborem progu cenowego</param>
        Task<Results<Article, PriceParameter, UnitConverter, Parameter>> GetUnitConverter(int customerId, int contactId, byte cartId, int articleId, short unitNo, List<Feature> features, int? warehouseId, bool? calculateDiscount = null, int? customerGroupId = null, decimal? quantity = null, int? erpLanguageId = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouse = null, bool? isReverseCharge = null, int? defaultWarehouseId = null, string warehouseName = null, int? quantityPriceValue = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca dane dla maila takie jak adres nadawcy, tytuł i body
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<EmailParameter>> GetEmailParameters(int customerId, int contactId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwarcająca tablicę zasobów dla drzewa kategorii, listy, filtrowania itp.
        /// </summary>
        /// <param name="languageId">Identyfikator języka</param>
        /// <param name="resourcesTypes">Tablica typów zasobów</param>
        Task<IList<ResourceItem>> GetResources(byte languageId, List<ResourcesTypes> resourcesTypes, int? commandTimeout = 600);

        #endregion

        #region CartItemsActions

        /// <summary>
        /// Procedura usuwająca koszyk
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id kontaktu</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<bool> RemoveCart(int customerId, int contactId, byte cartId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura usuwająca ilość/pozycje dokumentu
        /// </summary>
        /// <param name="languageId">Indentyfikator języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="itemId">Id pozycji</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="erpLanguageId">Id języka erp</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="calculateDiscount">Czy pobierać ceny rabatowane</param>
        /// <param name="companyUnitId">Id jednostki magazynowej</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="stockFromWarehouseConfig">Czy stan wyliczany jest na podstawie filtra</param>
        /// <param name="showImages">Czy pokazywać zdjęcia ukrytych produktów</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="warehouseName">Nazwa magazynu</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        /// <param name="getDeliveryCost">Czy pobierać koszt dostawy</param>
        /// <param name="aboveAvailableStockLevel">Czy gromadzić pozycje nawet przy przekroczeniu stanu</param>
        /// <param name="quantityPriceValue">Wartość zdefiniowane na konfiguracji z wyborem progu cenowego</param>
        /// <param name="onlyEntirelyCompletion">Czy u użytkownika zaznaczona jest przyjmowana całymi partiami</param>
        Task<Results<Cart, CartItemDiscount, CartItemPrice, CartItemValue, CartDetails, Unit>> RemoveCartItem(List<ResultIds> ids, byte languageId, int customerId, int contactId, byte cartId, int itemId, int skip, int take, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, bool? calculateDiscount = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouseConfig = null, bool? showImages = null, int? defaultWarehouseId = null, string warehouseName = null, string sysCurrency = null, bool? getDeliveryCost = null, int? aboveAvailableStockLevel = null, int? quantityPriceValue = null, bool? onlyEntirelyCompletion = null, int? commandTimeout = 600);
        #endregion

        #region Cart options
        /// <summary>
        /// Procedura zwracająca Formę Płatności
        /// </summary>
        /// <param name="languageId">Indetyfikator języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="companyUnitId">Id jednostki magazynowej</param>
        Task<IList<FastExpando>> GetPaymentForms(byte languageId, int customerId, int contactId, byte cartId, int? erpLanguageId = null, int? customerGroupId = null, int? companyUnitId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca adres dostawy
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<IList<FastExpando>> GetShippingAddresses(int customerId, int contactId, byte cartId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca Formy dostawy
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="defaultLanguageId">Domyślny identyfikator języka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<IList<FastExpando>> GetDeliveryMethods(byte languageId, int customerId, int contactId, byte cartId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region EndDocument
        /// <summary>
        /// Procedura zamykająca dokument i zwracająca status wykonania akcji, ewentualny error, ComOut jeśli taki jest dostępny lub nr dokumentu
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="documentTypeId">Id typu dokumentu</param>
        /// <param name="documentId">Id dokumentu</param>
        /// <param name="getDocumentNumber">Czy nr ma zostać zwrócony</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<DocumentResult>> CloseDocument(int customerId, int contactId, byte cartId, int documentTypeId, int documentId, bool getDocumentNumber, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobierająca parametry niezbędne do wysyłki e-maila po zakończeniu edycji
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="documentTypeId">Typ dokumentu</param>
        /// <param name="documentId">Id dokumentu</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<Email, EmailHeader, EmailItems, object>> GetParametersToEmail(byte languageId, int customerId, int contactId, int documentTypeId, int documentId, int? erpLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);

        #endregion

        #region OrderItemActions
        /// <summary>
        ///Procedura pobierająca nagłówek z bazy. Jeśli headerId ma wartość null to zostanie dodany nowy nagłówek
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="wFL_SupportProcesses">Parametr na temat sposobu wykorzystania procesu w korespondencji drukowej i elektronicznej</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        /// <param name="priceWithoutKgo">Ceny bez KGO</param>
        /// <param name="stockFromWarehouse">Czy stan pobierać z danego magazynu</param>
        /// <param name="seriaWgKartyKnt">Seria WG_KartyKnt</param>
        /// <param name="aboveAvailableStockLevel">Czy dodawać zamówienie nawet przy przekroczeniu stanu</param>
        /// <param name="isReverseCharge">Czy zamówienie ma zostać dokonane na zasadzie reverse charge</param>
        /// <param name="companyUnitId">Id jednostki magazynowej</param>
        /// <param name="courseNumber">Numer cennika</param>
        /// <param name="onlyEntirelyCompletion">Czy u użytkownika zaznaczona jest przyjmowana całymi partiami</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="commandTimeout">Czas po którym komenda nie wykona się (w sek.)</param>
        Task<Results<object, NewOrderParameters, PriceTaxIdValue, ItemIds>> AddOrderOrGetApiParameters(int customerId, int contactId, byte cartId, int? erpLanguageId = null, int? customerGroupId = null, int? wFL_SupportProcesses = null, string sysCurrency = null, int? priceWithoutKgo = null, bool? stockFromWarehouse = null, bool? seriaWgKartyKnt = null, int? aboveAvailableStockLevel = null, bool? isReverseCharge = null, int? companyUnitId = null, int? courseNumber = null, bool? onlyEntirelyCompletion = null, int? defaultWarehouseId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura tworząca zamówienie z koszyka przez API i zwracająca jego Id
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="commandTimeout">Czas po którym komenda nie wykona się (w sek.)</param>
        Task<Results<object>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// dictionaryLangId is bound by that exact name, so it must match the procedure parameter,
        /// unlike languageId used elsewhere.
        /// </summary>
        Task<Results<object>> GetAttributesToFill(int dictionaryLangId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura aktualizująca wartość atrybutu
        /// </summary>
        /// <param name="gidType">Id obiektu atrybutu w systemie Xl</param>
        /// <param name="gidNumber">Klasa atrybutu</param>
        /// <param name="gidNo">Pobrana z atrybutu tabela (tzw. ident)</param>
        /// <param name="className">Klasa atrybutu</param>
        /// <param name="value">Nowa wartość tekstowa atrybutu</param>
        /// <param name="commandTimeout">Czas po którym komenda nie wykona się (w sek.)</param>
        Task<bool> UpdateXLAttribute(int gidType, int gidNumber, int gidNo, string className, string value, int? commandTimeout = 600);

        /// <summary>
        /// The ERP counterpart of UpdateXLAttribute. It identifies the object by objectId and
        /// objectTypeId instead of the three gid values.
        /// </summary>
        Task<bool> UpdateAltumAttribute(int objectId, short objectTypeId, int attributeClassId, string value, short type, int? commandTimeout = 600);

        /// <summary>
        /// Has no result. A completed task only means the procedure ran without raising an error.
        /// </summary>
        Task AddRelatedQuote(int gidNumber, int fromQuote, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobierająca pozycję zamówienia dla wybranego dokumentu
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="itemId">Id pozycji dokumentu</param>
        /// <param name="erpLanguageId">Id języka erpu</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        Task<Results<string, object, string>> GetCartItemDetails(int customerId, int contactId, byte cartId, int itemId, int? erpLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura obsługuje update zamówienia, sprawdza czy można zmienić wartość w zamówieniu i zwraca nagłówek oraz pozycje zamówienia
        /// </summary>
        /// <param name="headerId">Id dokumentu</param>
        /// <param name="itemId">Id pozycji</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="quantity">Ilosc</param>
        /// <param name="finalPrice">Cena</param>
        /// <param name="discount">Rabat wyliczony</param>
        /// <param name="discountPromotion">Rabat promocyjny</param>
        /// <param name="discountCorrection">Rabat korekcyjny</param>
        /// <param name="discountGlobal">Rabat globalny</param>
        /// <param name="discountPaymentForm">Rabat formy płatności</param>
        /// <param name="finalGrossPrice">Cena końcowa brutto pozycji</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="companyUnitId">Jednostka magazynowa</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="stockFromWarehouse">Czy stan pobierać z konkretnego magazynu</param>
        Task<Results<OrderHeaderWorkStatus, bool>> UpdateOrder(int? headerId, int itemId, int customerId, decimal quantity, decimal? finalPrice, decimal? discount, decimal? discountPromotion, decimal? discountCorrection, decimal? discountGlobal, decimal? discountPaymentForm, decimal? finalGrossPrice = null, int? customerGroupId = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouse = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura aktualizująca nagłówek dokumentu
        /// </summary>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Id koszyka</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="calculateDiscount">Id ceny</param>
        /// <param name="changedField">Typ zmienionego pola</param>
        /// <param name="addressId">AddressId</param>
        /// <param name="completionEntirely">Completion entirely</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="receiptDate">Data utworzenia</param>
        /// <param name="stockFromWarehouse">Czy stan pobierać z konkretnego magazynu</param>
        /// <param name="stockFunctionXl">Pole konfiguracji stockFunctionXl</param>
        /// <param name="getDeliveryCost">Czy pobierać koszt dostawy</param>
        /// <param name="description">Opis (uwagi)</param>
        /// <param name="descriptionSI">Opis også dodatkowy</param>
        /// <param name="deliveryMethod">Kod formy dostawy</param>
        /// <param name="sourceNumber">Numer dokumentu źródłowego/Referencje kupującego</param>
        /// <param name="sourceNumberSI">Numer dokumentu źródłowego/Referencje kupującego także dodatkowy</param>
        /// <param name="paymentFormId">Forma płatności</param>
        /// <param name="paymentDate">Dni płatności</param>
        /// <param name="warehouseId">Id magazynu</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        /// <param name="companyUnitId">Id jednostki magazynowej(oddziału)</param>
        /// <param name="warehouseName">Nazwa magazynu</param>
        /// <param name="isReverseCharge">Czy dokonać na zasadzie reverse charge</param>
        /// <param name="quantityPriceValue">Wartość zdefiniowane na konfiguracji z wyborem progu cenowego</param>
        Task<Results<OrderHeaderWorkStatus, CartDetails, CartGlobal, CartDetailsValue>> UpdateCartHeader(int customerId, int contactId, byte cartId, int skip, int take, byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate, string description, string descriptionSI, string deliveryMethod, string sourceNumber, string sourceNumberSI, byte? paymentFormId, int? paymentDate, int? warehouseId, bool? calculateDiscount = null, int? customerGroupId = null, bool? stockFromWarehouse = null, bool? stockFunctionXl = null, bool? getDeliveryCost = null, int? defaultWarehouseId = null, int? companyUnitId = null, string warehouseName = null, bool? isReverseCharge = null, int? quantityPriceValue = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobiera wszystkie elementy koszyka i zwraca jego wartość liczoną na potrzeby widoku
        /// </summary>
        /// <param name="headerId">Id nagłówka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="getCustomerLimite">Czy pobierać limit kredytowy</param>
        /// <param name="getDeliveryCost">Czy pobierać koszt dostawy</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        Task<Results<CartSummaryValues, CustomerLimit, CartTransport>> GetCartSummary(int? headerId, int customerId, int contactId, bool getCustomerLimite, bool getDeliveryCost, int? customerGroupId = null, string sysCurrency = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobierająca stany zamówienia
        /// </summary>
        /// <param name="languageId">Id języka sklepu</param>
        /// <param name="documentTypeId">Id typu dokumentu</param>
        /// <param name="getDescription">Czy pobierać opis stanu, czy pobierać ikonę</param>
        Task<IList<FastExpando>> GetStates(byte languageId, int documentTypeId, bool? getDescription = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura pobierająca pozycje w których wykryto bład kontroli stanów magazynowych
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="contactId">Id osoby kontaktowej</param>
        /// <param name="cartId">Typ koszyka</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="sysCurrency">Waluta systemowa</param>
        Task<Results<UpdatedItemsInCart>> GetCartItemsWithExceededStates(byte languageId, int customerId, int contactId, byte cartId, int? customerGroupId = null, string sysCurrency = null, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zapisująca dodatkowe informacje na pozycji dokumentu
        /// </summary>
        /// <param name="itemId">Id pozycji dokumentu</param>
        /// <param name="feature">Opis w cechach towarowych</param>
        /// <param name="description">Opis na pozycji</param>
        Task UpdateCartItem(int itemId, string feature, string description, int? commandTimeout = 600);
        #endregion

        /// <summary>
        /// Returns one dynamic row per currency. No paging parameters are passed.
        /// </summary>
        Task<IList<FastExpando>> GetPaymentCurrency(int customerId, int? customerGroupId = null, int? commandTimeout = 600);
        
        #region Payament        
        /// <summary>
        /// Procedura zwracająca faktury i płatności
        /// </summary>
        /// <param name="languageId">Identyfiktor języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="erpLanguageId">Identyfikator języka erpu</param>
        /// <param name="currency">Waluta</param>
        /// <param name="state">Stan płatności</param>
        /// <param name="paymentTypeId">Typ płatności</param>
        /// <param name="dateFrom">Data od</param>
        /// <param name="dateTo">Data do</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="isFiltered">Wartość pomocnicza - wskazuje czy wyliczać ilości w stronach przefiltrowania czy nie. True wyliczana będzie całość ilości w stronach</param>
        Task<Results<Payment, PaymentState>> GetPaymentList(List<ResultIds> ids, byte languageId, int customerId, string currency, short state, short paymentTypeId, DateTime dateFrom, DateTime dateTo, int skip, int take, int? erpLanguageId = null, int? customerGroupId = null, bool isFiltered = false, int? commandTimeout = 600);
        #endregion

        #region Complaint
        /// <summary>
        /// Procedura pobierająca listę reklamacji
        /// </summary>
        /// <param name="isFiltered">Wartość pomocnicza - wskazuje czy wyliczać ilości w stronach przefiltrowania czy nie. True wyliczana będzie całość ilości w stronach</param>
        Task<Results<Complaint, PagesCount, DocumentIds>> GetComplaintList(List<ResultIds> ids, byte languageId, int customerId, int contactId, short status, DateTime dateFrom, DateTime dateTo, int skip, int take, bool isFiltered, int? commandTimeout = 600); 
        #endregion

        #region Inquiry

        /// <summary>
        /// Procedura zwracająca zapytania
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="dateFrom">Data od</param>
        /// <param name="dateTo">Data do</param>
        /// <param name="state">Filtr stanu</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="isFiltered">Wartość pomocnicza - wskazuje czy wyliczać ilości w stronach przefiltrowania czy nie. True wyliczana będzie całość ilości w stronach</param>
        Task<Results<Inquiry>> GetInquiryList(List<ResultIds> ids, byte languageId, int customerId, int state, DateTime dateFrom, DateTime dateTo, int skip, int take, int? customerGroupId = null, bool isFiltered = false, int? commandTimeout = 600);

        /// <summary>
        /// Procedura zwracająca oferty
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="state">Filtr stanu</param>
        /// <param name="valid">Filtr ważny</param>
        /// <param name="dateFrom">Data od</param>
        /// <param name="dateTo">Data do</param>
        /// <param name="skip">Ilość elementów do ominięcia</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="isFiltered">Wartość pomocnicza - wskazuje czy wyliczać ilości w stronach przefiltrowania czy nie. True wyliczana będzie całość ilości w stronach</param>
        Task<Results<Quote, PagesCount, DocumentIds>> GetQuoteList(List<ResultIds> ids, byte languageId, int customerId, int state, bool valid, DateTime dateFrom, DateTime dateTo, int skip, int take, int? customerGroupId = null, bool isFiltered = false, int? commandTimeout = 600);
        #endregion

        #region Print
        /// <summary>
        /// Procedura zwracająca parametry potrzebne do wydruków i maili
        /// </summary>
        /// <param name="customerId">Id obiektu Customer</param>
        /// <param name="documentTypeId">typ dokumentu</param>
        /// <param name="documentId">Id dokumentu</param>
        Task<Results<Document, DocumentElement>> GetPrintParameters(int customerId, int documentTypeId, int documentId, int? commandTimeout = 600);
        #endregion

        #region LoginPage
        /// <summary>
        /// Used before sign-in, so only the customer code identifies the lookup.
        /// </summary>
        Task<IList<FastExpando>> FindCompanies(string customerCode, int? commandTimeout = 600);

        /// <summary>
        /// The int comes from the first column. An empty result is handled by Insight's scalar
        /// conversion, not here.
        /// </summary>
        Task<int> GetCompanyUnitId(int customerGroupId, int? commandTimeout = 600);
        #endregion

        #region Promotions
        /// <summary>
        /// Procedura zwraca listę wszystkich nierozpoczętych promocji
        /// </summary>
        /// <param name="languageId">Id języka</param>
        /// <param name="customerId">Id podmiotu</param>
        /// <param name="skip">Ile elementów ma zostać ominiętych w tabeli przy wyswietleniu strony z zadanej pozycji</param>
        /// <param name="take">Ile elementów ma zostać wyświetlone</param>
        /// <param name="customerGroupId">Id grupy kontrahentów</param>
        /// <param name="defaultWarehouseId">Id domyślnego magazynu</param>
        Task<Results<PromotionListItem>> GetPromotionList(List<ResultIds> ids, byte languageId, int customerId, int skip, int take, int? customerGroupId = null, int? defaultWarehouseId = null, int? commandTimeout = 600);
        #endregion

        #region Customer Info
        /// <summary>
        /// The four result sets must be returned by the procedure in exactly this order: customer,
        /// contacts, contact parameters, then shipping addresses.
        /// </summary>
        Task<Results<CustomerInfo, Contact, ContactParameter, ShippingAddress>> GetCustomerDetails(byte languageId, int customerId, int contactId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region PendingDocuments
        /// <summary>
        /// Two id lists go as table-valued parameters, one for articles and one for documents. A
        /// null or empty list is passed through as given.
        /// </summary>
        Task<Results<PendingDocumentProducts, PendingDocumentFromErp>> GetPendingList(List<ResultIds> artIds, List<ResultIds> docIds, byte languageId, int customerId, DateTime dateFrom, DateTime dateTo, int skip, int take, int? customerGroupId = null, int? erpLanguageId = null, bool? showImages = null, bool? showCode = null, int? commandTimeout = 600);
        #endregion

        #region MenuItem
        /// <summary>
        /// Menu entries come back as dynamic rows, filtered by the procedure for this customer and
        /// contact.
        /// </summary>
        Task<IList<FastExpando>> GetMenuItems(byte languageId, int customerId, int contactId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Quote Details
        /// <summary>
        /// Six result sets are mapped by position. Adding a result set in the procedure without
        /// adding a type argument here leaves it unread.
        /// </summary>
        Task<Results<QuoteDetails, QuoteItem, NumberAndWorkflow, UnitDef, QuoteItemFeature, Image>> GetQuoteDetails(byte languageId, int customerId, int contactId, int quoteId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, bool? getDeliveryCost = null, int? defaultWarehouseId = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? calculateDiscount = null, bool? stockFromWarehouse = null, bool? showImages = null, bool? showCode = null, bool? showState = null, bool? stateMode = null, int? priceMode = null, long? stateAvailableColor = null, long? stateNoneColor = null, int? commandTimeout = 600);
        #endregion

        #region Payment details
        /// <summary>
        /// The last type, PaymentSummary, maps to the seventh result set. Reordering the type
        /// arguments shifts every mapping.
        /// </summary>
        Task<Results<PaymentDetails, Detail, TaxValue, UnitDef, Image, Parameter, PaymentSummary>> GetPaymentDetails(byte languageId, int customerId, int contactId, int documentTypeId, int documentId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, bool? showImages = null, string sysCurrency = null, bool? showCode = null, int? priceMode = null, int? commandTimeout = 600);
        #endregion

        #region ArticlesToCalculate
        /// <summary>
        /// Has no result. It fails only when the procedure raises an error.
        /// </summary>
        Task UpdateAttribute(int headerId, int documentTypeId, int itemId, int attributeClassId, string value, int? commandTimeout = 600);

        /// <summary>
        /// The second result set is read as plain strings.
        /// </summary>
        Task<Results<ArticlesToCalculate, object>> GetArticlesToCart(int customerId, int documentTypeId, int documentId, int? erpLanguageId = null, int? customerGroupId = null, int? defaultTwrGroup = null, string companyUnitPath = null, int? defaultWarehouseId = null, bool? calculateDiscount = null, bool? isReverseCharge = null, int? commandTimeout = 600);
        #endregion

        #region Inquiry details
        /// <summary>
        /// InquiryDetails maps to the first result set, and the rest follow in the listed order.
        /// </summary>
        Task<Results<InquiryDetails, InquiryItem, NumberAndWorkflow, Parameter, Image>> GetInquiryDetails(byte languageId, int customerId, int inquiryId, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Overwrites the description. No result is read back.
        /// </summary>
        Task UpdateInquiry(int customerId, int inquiryId, string description, int? commandTimeout = 600);
        #endregion

        /// <summary>
        /// reasonForRejectionId is nullable, so it can be left out for state changes that are not
        /// rejections.
        /// </summary>
        Task<bool> UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId, short? reasonForRejectionId, int? commandTimeout = 600);

        #region Credit limit
        /// <summary>
        /// Returns untyped data. Its shape depends entirely on the procedure.
        /// </summary>
        Task<object> CheckCreditLimitWarning(int customerId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region PromotionDetails
        /// <summary>
        /// Shares its filter and paging parameters with GetArticleList, but the result order
        /// differs: Product comes first here.
        /// </summary>
        Task<Results<Product, ProductsNameDetails, Feature, FeatureNameValuesIds, Unit, CompanyDetails>> GetPromotionDetails(List<ResultIds> ids, byte languageId, int customerId, int promotionId, int groupId, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take, int? erpLanguageId = null, int? customerGroupId = null, int? defaultWarehouseId = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouse = null, int? defaultPageSize = null, bool? showImages = null, int? defaultTwrGroup = null, bool? showCode = null, int? commandTimeout = 600);
        #endregion

        #region ResetPassword
        /// <summary>
        /// The hash identifies the reminder. The procedure stores it and later looks it up through
        /// GetPasswordReminder.
        /// </summary>
        Task<Results<Token, UserDetails>> AddPasswordReminder(string customerCode, string contactCode, string hash, string name, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// Looks up by hash alone. Returns the token and user details that AddPasswordReminder
        /// created.
        /// </summary>
        Task<Results<Token, UserDetails>> GetPasswordReminder(string hash, int? commandTimeout = 600);

        /// <summary>
        /// The password value is passed to the procedure as given. Any hashing must already have
        /// been done by the caller.
        /// </summary>
        Task<bool> UpdatePassword(int customerId, int contactId, string password, int? customerGroupId = null, int? commandTimeout = 600);

        /// <summary>
        /// A separate procedure from UpdatePassword, paired with VerifyUserInCustomerPanelPassword.
        /// </summary>
        Task<bool> UpdatePasswordInCustomerPanel(int customerId, int contactId, string password, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Account
        /// <summary>
        /// Returns the first column as an int.
        /// </summary>
        Task<int> GetDefaultLanguage(int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Cart options
        /// <summary>
        /// Five result sets; the third and fifth are read as strings. The item is identified by
        /// cartId and itemId.
        /// </summary>
        Task<Results<CartItemWithoutHeader, CartItemValue, string, CheckDiscount, string>> GetCartItemParameters(int customerId, int contactId, byte cartId, int itemId, decimal? quantity = null, byte? paymentFormId = null, bool? calculateDiscount = null, int? customerGroupId = null, bool? isReverseCharge = null, bool? getDeliveryCost = null, int? companyUnitId = null, int? defaultWarehouseId = null, string warehouseName = null, string sysCurrency = null, int? quantityPriceValue = null, int? commandTimeout = 600);
        #endregion

        #region Inquiry parameters
        /// <summary>
        /// Returns a single scalar int.
        /// </summary>
        Task<int> GetInquiryParameters(int customerId, int? commandTimeout = 600);
        #endregion

        #region PriceLimit
        /// <summary>
        /// Returns a single scalar int.
        /// </summary>
        Task<int> GetPriceTypeIdForArticle(int articleId, int customerId, int? commandTimeout = 600);
        #endregion

        #region Cart items
        /// <summary>
        /// Two result sets are read in order: cart items, then complaint items.
        /// </summary>
        Task<Results<CartItem, ItemComplaint>> GetCartElements(int customerId, int contactId, byte cartId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Inquiry
        /// <summary>
        /// Returns untyped data, so callers interpret the procedure's output directly.
        /// </summary>
        Task<object> AddInquiry(int customerId, int contactId, byte cartId, string number, string description, string sysCurrency = null, int? courseNumber = null, int? priceWithoutKgo = null, bool? seriaWgKartyKnt = null, int? commandTimeout = 600);
        #endregion

        #region Credit Limit Properties
        /// <summary>
        /// Returns untyped data, like CheckCreditLimitWarning.
        /// </summary>
        Task<object> GetCreditLimitProperties(int customerId, int contactId, string sysCurrency = null, int? commandTimeout = 600);
        #endregion

        #region Check Article Units
        /// <summary>
        /// A single typed result set.
        /// </summary>
        Task<Results<TwNazwa>> CheckUnits(int customerId, int contactId, byte cartId, int documentTypeId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region BinaryData
        /// <summary>
        /// When onlyLastMod is set, the procedure is asked for the last-modification data only. The
        /// returned object shape depends on the procedure.
        /// </summary>
        Task<object> GetBinaryData(int binaryDataid, bool onlyLastMod, bool? fromBinary = null, int? erpLanguageId = null, int? defaultLanguageId = null, int? commandTimeout = 600);
        #endregion

        #region ArticlePrices
        /// <summary>
        /// Features go as a table-valued parameter. customerGroupId is required here, unlike most
        /// methods.
        /// </summary>
        Task<Results<ArticlePrice, PriceSystemCurrency>> GetArticlePrices(int customerId, int contactId, int articleId, string unit, List<Feature> features, int customerGroupId, int? commandTimeout = 600);
        #endregion

        #region ArticleComplaint
        /// <summary>
        /// documentId is nullable, so it can be sent as null. What null selects is decided by the
        /// procedure.
        /// </summary>
        Task<Results<ArticlesComplaint, PagesCount>> GetArticlesComplaintList(List<ResultIds> ids, int customerId, int? documentId, DateTime dateFrom, DateTime dateTo, int skip, int take, int? erpLanguageId = null, bool? showImages = null, bool? showCode = null, int? commandTimeout = 600);
        #endregion

        #region PurchasingDocuments
        /// <summary>
        /// No skip or take, so every matching row in the date range is returned.
        /// </summary>
        Task<IList<FastExpando>> GetPurchaseDocuments(List<ResultIds> ids, byte languageId, int customerId, DateTime dateFrom, DateTime dateTo, int? erpLanguageId = null, int? commandTimeout = 600);
        #endregion

        #region ComplaintDetails
        /// <summary>
        /// Parameter appears twice: the fifth and sixth result sets both map to Parameter and are
        /// told apart only by position.
        /// </summary>
        Task<Results<ComplaintDetails, FromQuote, Image, ComplaintDetailsItem, Parameter, Parameter>> GetComplaintDetails(byte languageId, int customerId, int contactId, int complaintId, int? erpLanguageId, bool? showImages = null, int? companyUnitId = null, bool? showCode = null, int? priceMode = null, int? commandTimeout = 600);

        /// <summary>
        /// The list of complaint items goes as a table-valued parameter. Its element type's
        /// properties must match the database table type's columns.
        /// </summary>
        Task<Results<ItemsComplaint, string>> GetItemsComplaint(byte languageId, int customerId, int contactId, List<ItemsComplaint> itemsComplaint, int? erpLanguageId = null, bool? showImages = null, bool? showCode = null, int? priceMode = null, int? precision = null, string sysCurrency = null, int? commandTimeout = 600);

        /// <summary>
        /// The second-to-last parameter, articleId, is required. foreignPrefix is optional and sent
        /// as null when left out.
        /// </summary>
        Task<Results<string>> AddComplaint(int customerId, int contactId, string sourceNumber, string description, int? sourceDocumentTypeId, int? sourceDocumentId, short? sourceDocumentNo, decimal quantity, string reason, int request, string additionalInformation, int articleId, string foreignPrefix = null, int? commandTimeout = 600);

        #endregion

        #region Packages
        /// <summary>
        /// isFiltered has a default of false, unlike GetComplaintList, where callers must pass it.
        /// </summary>
        Task<Results<PackageList>> GetPackageList(List<ResultIds> ids, byte languageId, int customerId, int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, int? customerGroupId = null, bool isFiltered = false, int? commandTimeout = 600);

        /// <summary>
        /// Package items are paged by skip and take within one package.
        /// </summary>
        Task<Results<PackageDetails, PackageItem, Parameter, Image, InfoPackage>> GetPackageDetails(byte languageId, int customerId, int packageId, int skip, int take, int? erpLanguageId = null, int? customerGroupId = null, bool? showImages = null, bool? showCode = null, int? commandTimeout = 600);
        #endregion

        #region Attributes
        /// <summary>
        /// A single result set of attributes with parent information.
        /// </summary>
        Task<Results<AttributeWithParent>> GetDocumentAttributes(int headerId, byte languageId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId, int? erpLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region LogUser
        /// <summary>
        /// No result is read. type is a short and is passed through as given.
        /// </summary>
        Task LogUser(int customerId, int contactId, string contact, string ipAddress, short type, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region DeletePasswordReminder
        /// <summary>
        /// All identifiers except hash are nullable, so a reminder can be removed by hash alone.
        /// </summary>
        Task<object> DeletePasswordReminder(string hash, int? customerId, int? contactId, int? companyGroupId, int? commandTimeout = 600);
        #endregion

        #region Remove Inquiry
        /// <summary>
        /// The bool is read from the first column.
        /// </summary>
        Task<bool> RemoveInquiry(int customerId, int inquiryId, int? commandTimeout = 600);
        #endregion

        #region Contact Info
        /// <summary>
        /// Every language argument is optional.
        /// </summary>
        Task<Results<Contact>> GetCustomerContacts(int customerId, byte? languageId = null, int? erpLanguageId = null, int? defaultLanguageId = null, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region Languages
        /// <summary>
        /// Takes no arguments apart from the timeout.
        /// </summary>
        Task<Results<LanguageModel>> GetActiveLanguages(int? commandTimeout = 600);

        /// <summary>
        /// Looks resources up by numeric language id.
        /// </summary>
        Task<IList<ResourceItem>> GetResourcesByLanguageId(int languageId, int? commandTimeout = 600);

        /// <summary>
        /// Same result type as GetResourcesByLanguageId, but keyed by language code.
        /// </summary>
        Task<IList<ResourceItem>> GetResourcesByLanguageCode(string languageCode, int? commandTimeout = 600);
        #endregion

        #region Configurations
        /// <summary>
        /// Wrapped in Results, so callers read the first result set even though only one is
        /// expected.
        /// </summary>
        Task<Results<CustomerConfigurationModel>> GetCustomerConfiguration(int customerId, int? customerGroupId = null, int? commandTimeout = 600);
        #endregion

        #region  PermissionToArticles
        /// <summary>
        /// The article list goes as a table-valued parameter. An empty list sends an empty table.
        /// </summary>
        Task<Results<ArticleResult>> CheckPermissionToArticles(List<ArticleWithCartPosition> articlesIds, int? defaultTwrGroup = null, int? commandTimeout = 600);
        #endregion

        #region OrderPermission
        /// <summary>
        /// cartId is an int here, while other cart methods use a byte. articlesIds defaults to
        /// null.
        /// </summary>
        Task<Results<OrderResult, object, MaleCartItems>> CheckOrderPermission(int customerId, int contactId, int cartId, List<ArticleWithCartPosition> articlesIds = null, int? defaultTwrGroup = null, int? customerGroupId = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? stockFromWarehouse = null, int? aboveAvailableStockLevel = null, int? commandTimeout = 600);
        #endregion

        #region Customer and contact info
        /// <summary>
        /// The resource key is sent to the procedure as given.
        /// </summary>
        Task<Results<CustomerWithContact>> GetGlobalConfiguration(string loginConfirmationResourceKey, int? commandTimeout = 600);
        #endregion

        #region Email configuration
        /// <summary>
        /// Takes no arguments apart from the timeout.
        /// </summary>
        Task<Results<EmailConfiguration>> GetEmailConfiguration(int? commandTimeout = 600);
        #endregion

        #region Customer group config
        /// <summary>
        /// customerGroupId is required here.
        /// </summary>
        Task<Results<CustomerGroupConfiguration>> GetCustomerGroupConfiguration(int customerGroupId, int? commandTimeout = 600);
        #endregion

        #region Document filter
        /// <summary>
        /// documentType is the only filter parameter.
        /// </summary>
        Task<Results<SelectedState>> GetDocumentFilterStates(int documentType, int? commandTimeout = 600);
        #endregion

        #region Logins
        /// <summary>
        /// Returns null when the procedure yields no value, so callers must handle a missing
        /// counter.
        /// </summary>
        Task<int?> GetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId, int? commandTimeout = 600);

        /// <summary>
        /// Has no result. Callers reread the counter through GetCounterOfFailedLogins.
        /// </summary>
        Task IncreaseCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId, int? commandTimeout = 600);

        /// <summary>
        /// Has no result.
        /// </summary>
        Task ResetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId, int? commandTimeout = 600);
        #endregion

        #region Discount permission
        /// <summary>
        /// The bool is read from the first column.
        /// </summary>
        Task<bool> CheckDiscountPermission(int customerId, int contactId, int articleId, int? commandTimeout = 600);
        #endregion

        #region Stock level
        /// <summary>
        /// warehouseId is required while companyUnitId is nullable. Both go to the procedure as
        /// given.
        /// </summary>
        Task<Results<StockLevelModel>> GetStockLevelAndCurrency(int customerId, int contactId, int articleId, int? companyUnitId, int warehouseId, bool? stockFunctionXl, List<Feature> features, bool? stockFromWarehouse = null, int? defaultWarehouseId = null, int? erpLanguageId = null, int? commandTimeout = 600);
        #endregion

        #region GetArticlePricesAndStockLevel
        /// <summary>
        /// customerGroupId and unit have no defaults and must be passed.
        /// </summary>
        Task<Results<ArticlePricesAndStockLevel>> GetArticlePricesAndStockLevel(int customerId, int contactId, int articleId, int? warehouseId, List<Feature> features, int customerGroupId, string unit, int? commandTimeout = 600);
        #endregion

        #region GetArticleListWithoutPrices
        /// <summary>
        /// Same signature and result order as GetArticleList, but a different procedure runs.
        /// </summary>
        Task<Results<ProductsNameDetails, Product, FeatureNameValuesIds, Feature>> GetFilteredArticleList(List<ResultIds> ids, int customerId, int contactId, byte cartId, int groupId, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take, int? erpLanguageId = null, bool? calculateDiscount = null, int? customerGroupId = null, int? defaultTwrGroup = null, string companyUnitPath = null, int? companyUnitId = null, bool? stockFunctionXl = null, bool? showImages = null, bool? stockFromWarehouse = null, int? defaultPageSize = null, 
            bool? isReverseCharge = null, decimal? reverseChargeVatValue = null, int? defaultWarehouseId = null, string warehouseName = null, int? quantityPriceValue = null, int? commandTimeout = 600);
        #endregion

        /// <summary>
        /// The article list goes as a table-valued parameter.
        /// </summary>
        Task<Results<ArticleResult>> CheckPermissionToAddArticlesToCart(List<ArticleWithCartPosition> articlesIds, int customerId, int? customerGroupId = null, string companyUnitPath = null, bool? calculateDiscount = null, int? defaultTwrGroup = null, int? commandTimeout = 600);

        #region Import from csv
        /// <summary>
        /// Has no commandTimeout parameter, so the connection's default command timeout applies
        /// rather than 600 seconds.
        /// </summary>
        Task<Results<ProductIdWithWarningAndUnitNoDatabase>> GetUnitsIdForUnitsName(List<ProductIdWithUnit> articleIdsWithUnitName, int languageId);

        /// <summary>
        /// Takes two lists: articles with unit names, and plain article ids. Both go as
        /// table-valued parameters.
        /// </summary>
        Task<Results<dynamic, ArticleResult>> ImportFromCsvCheckUnitsAndProductsAvailability(int languageId, List<ProductIdWithUnit> articleIdsWithUnitName, List<IntegerDatabase> aticleIds, int customerId, int? erpLanguageId, int contactId, int customerGroupId, int? defaultTwrGroup = null);
        #endregion

        /// <summary>
        /// The bool is read from the first column.
        /// </summary>
        Task<bool> CheckCartImportPermission(int customerId, int contactId, int? customerGroupId = null, int? commandTimeout = 600);
    }
}
