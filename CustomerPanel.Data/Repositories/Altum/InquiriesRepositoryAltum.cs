/*
 * Implements the inquiry repository against the ERP sales-request services. List and detail reads
 * go to database calls on the shared connection. Creating an inquiry reads the cart rows and turns
 * them into plain item objects, then builds, numbers and saves a request-for-sales document
 * through lazily resolved services. It attaches the inquiry attributes and then closes the cart
 * against the new document id. Adding and removing share one busy flag, so only one of them runs
 * through the services at a time per repository instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Comarch.B2.Common;
using Comarch.B2.Core;
using Comarch.B2.Core.Interfaces;
using Comarch.B2.Core.Interfaces.Addresses;
using Comarch.B2.Core.Interfaces.Attributes;
using Comarch.B2.Core.Interfaces.Dictionaries;
using Comarch.B2.Core.Interfaces.Numerator;
using Comarch.B2.Core.Interfaces.Numerator.NumeratorHolder;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Core.Interfaces.Security;
using Comarch.B2.Sales.Interfaces.Documents;
using Comarch.B2.Sales.Interfaces.Presentation;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Security;
using Comarch.B2.Core.Interfaces.Documents.SeriesHolder;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Documents.Const.Altum;
using CustomerPanel.Data.Infrastructure.Generic.Const;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
	public class InquiriesRepositoryAltum : InquiriesRepositoryBase
	{
		private IAttributesService _attributesService;
		/// <summary>
		/// Each service property below resolves its service from Locator on first use and caches it
		/// in the backing field, so later calls reuse the same instance.
		/// </summary>
		private IAttributesService AttributesService
		{
			get
			{
				return _attributesService ?? (_attributesService = Locator.GetService<IAttributesService>());
			}
		}

		private ICustomerService _customerService;
		private ICustomerService CustomerService
		{
			get
			{
				return _customerService ?? (_customerService = Locator.GetService<ICustomerService>());
			}
		}

		private IDocumentCustomerAddressService _documentCustomerAddressService;
		private IDocumentCustomerAddressService DocumentCustomerAddressService
		{
			get
			{
				return _documentCustomerAddressService ?? (_documentCustomerAddressService = Locator.GetService<IDocumentCustomerAddressService>());
			}
		}

		private INumeratorService _numeratorService;
		private INumeratorService NumeratorService
		{
			get
			{
				return _numeratorService ?? (_numeratorService = Locator.GetService<INumeratorService>());
			}
		}

		private ISeriesService _seriesService;
		private ISeriesService SeriesService
		{
			get
			{
				return _seriesService ?? (_seriesService = Locator.GetService<ISeriesService>());
			}
		}

		private IPermissionService _permissionService;
		private IPermissionService PermissionService
		{
			get
			{
				return _permissionService ?? (_permissionService = Locator.GetService<IPermissionService>());
			}
		}

		private ICompanyUnitService _companyUnitService;
		private ICompanyUnitService CompanyUnitService
		{
			get
			{
				return _companyUnitService ?? (_companyUnitService = Locator.GetService<ICompanyUnitService>());
			}
		}

		private IRequestsForSalesService _requestsForSalesService;
		private IRequestsForSalesService RequestsForSalesService
		{
			get
			{
				return _requestsForSalesService ?? (_requestsForSalesService = Locator.GetService<IRequestsForSalesService>());
			}
		}

		/// <summary>
		/// Set while an add or a remove is going through the ERP services. A call arriving
		/// meanwhile is refused rather than queued: the add returns an error object and the remove
		/// returns false.
		/// </summary>
		private bool _isBusy;

		/// <summary>
		/// All dependencies go to the base class. The ERP services are not injected here; they are
		/// fetched on demand by the properties above.
		/// </summary>
		public InquiriesRepositoryAltum(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider)
			: base(manager, cartRepository, configurationProvider)
		{ }

		/// <summary>
		/// Runs the detail query with both the requested and the default ERP language ids, plus the
		/// caller's customer group. Only the first two result sets appear in the declared return
		/// type.
		/// </summary>
		public override async Task<Insight.Database.Results<dynamic, dynamic>> GetInquiryDetails(byte languageId, int customerId, int inquiryId)
		{
			Insight.Database.Results<dynamic, dynamic, dynamic, dynamic, dynamic> output = await Manager.Connection.GetInquiryDetails(
						languageId, 
						customerId, 
						inquiryId,
						ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
						ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(),
						IdentityService.GetIdentity().CustomerGroupId,
						600
						);

			// The first row of the fourth set is treated as a mutable dictionary and gains an
			// ApplicationId entry read from app settings. Dictionary Add throws if the query
			// already returned a column with that name.
			var parameters = (IDictionary<string, object>)output.Set4[0];
			parameters.Add("ApplicationId", Convert.ToByte(System.Configuration.ConfigurationManager.AppSettings["ApplicationId"]));

			return output;
		}

		public override async Task UpdateInquiry(int customerId, int inquiryId, string description)
		{ }

		public override async Task<dynamic> GetInquiryList(byte languageId, int customerId, int contactId, string document, int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
		{
			List<ResultIds> resultIds = new List<ResultIds>();
			bool resultFromLucene = false;
			// A non-blank document filter is resolved to matching ids by the search helper first.
			// The query receives those ids together with a flag telling whether they came from the
			// search.
			if (!String.IsNullOrWhiteSpace(document))
			{
				int resultCount;
				resultIds = FilterHelper.SearchLucene(document, Category.Inquries, out resultCount, out resultFromLucene);
			}
			Insight.Database.Results<dynamic> data = await Manager.Connection.GetInquiryList(resultIds, languageId, customerId, stateId, dateFrom, dateTo, skip, take, IdentityService.GetIdentity().CustomerGroupId, resultFromLucene, 600);
			var length = data.Set1.Count;
			// The query is expected to return up to take+1 rows, and the extra row only signals
			// another page. For example, take=20 with 21 rows sets moreRecords to true and trims
			// the list back to 20.
			var moreRecords = length > take;
			if (moreRecords)
			{
				data.Set1.RemoveAt(length - 1);
			}
			return new
			{
				data = data,
				moreRecords = moreRecords
			};
		}

		/// <summary>
		/// Builds and saves one request-for-sales document from reflected item objects and
		/// attribute rows. On success it returns an array of the document's numerator text and id,
		/// in that order.
		/// </summary>
		private async Task<dynamic> AddInquiry(int customerId, int contactId, string foreignNumber, string description, List<dynamic> elements, IList<dynamic> attributes)
		{
			var companyUnitId = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId, 600);

			if (_isBusy)
			{
				Logger.Log("Api is busy", true);
				return new { error = new ErrorMessage("Api is busy", false) };
			}
			_isBusy = true;

			// The API is free again afterwards, whether the inquiry is saved or anything fails on the way.
			try
			{
				var newDocumentCompanyUnitId = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId, 600);
	            // The permission scope is opened for the customer group's company unit, so every
	            // service call inside runs in that unit's context.
	            using (var companyScope = new PermissionScope(newDocumentCompanyUnitId))
				{
					Customer customer = CustomerService.GetCustomer(customerId);
					RequestForSales requestForSales = RequestsForSalesService.CreateEmptyDocument();
					requestForSales.DocumentDate = DateTime.Now;
					requestForSales.CompanyUnitId = companyUnitId;
					// The same customer is both purchaser and recipient. The recipient gets the
					// default address of the data-address customer type, and the purchaser gets
					// the address for the default CustomerType value.
					requestForSales.PurchaserFullData = requestForSales.RecipientFullData = customer;
					requestForSales.PuchaserId = customerId;
					requestForSales.PurchaserDataId = customer.CustomerDataId;
					requestForSales.RecipientId = customerId;
					requestForSales.RecipientDataId = customer.CustomerDataId;

					requestForSales.SelectedRecipientDocumentAddress = DocumentCustomerAddressService.GetDefaultCustomerAddress(customer, Convert.ToByte(CustomerType.CustomerDataAddress), RequestsForSalesService.DocuemntTypeId);
	                requestForSales.SelectedPurchaserDocumentAddress =
	                    DocumentCustomerAddressService.GetDefaultCustomerAddress(customer, Convert.ToByte(default(CustomerType)), RequestsForSalesService.DocuemntTypeId);

	                requestForSales.Description = description;
					requestForSales.ForeignNumber = foreignNumber;

					int seriesId = await Manager.Connection.GetInquiryParameters(customerId, 600);

	                try
					{
						// początek części skopiowanej z RequestForSalesFinalVM.SaveDocument()
						int numeratorId = NumeratorService.GetDefaultNumeratorId(requestForSales.DocumentTypeId, requestForSales.CompanyUnitId);
						// Switches to the default numerator for this document type and company
						// unit only when it differs from the one the empty document came with. If
						// none is found, the exception is swallowed and the original numerator
						// stays.
						if (numeratorId != requestForSales.Numerator.NumeratorId)
						{
							NumeratorService.ReGenerateNumerator(requestForSales, numeratorId);
						}
						// koniec części skopiowanej z RequestForSalesFinalVM.SaveDocument()
					}
					catch (B2NotFoundException) { }

					Numerator numerator = requestForSales.Numerator;
					// Observation is started before the series module is changed below.
					numerator.StartObservingEntity();

					Serie series = null;
					try
					{
						// The series id comes from the customer's inquiry parameters. If the
						// series is not found, series stays null and the numerator keeps its
						// current series.
						series = SeriesService.GetSeriesById(seriesId);
					}
					catch (B2NotFoundException) { }

					// ** ta sekcja jest niezbędna, by wywołał się event PermissionService.CachedParameters[AllowedValuesPermissionCacheKey].PropertyChanged
					var companyUnit = CompanyUnitService.GetCompanyUnit(await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId, 600));
					PermissionService.CacheUserParameters(companyUnit);
					List<int> serieIds = PermissionService.GetDocumentTypeRelatedObjectIds(
						requestForSales.DocumentTypeId,
						requestForSales.CompanyUnitId,
						SystemObjectTypes.SeriesCashRegister);

					// The configured series code is applied only when the series exists and its id
					// is among the ids the permission service allows for this document type and
					// unit. Otherwise the default numbering is kept.
					if (series != null && serieIds != null && serieIds.Contains(series.ID))
						numerator.TryChangeModuleValue(NumeratorFunctions.DocumentSeries, series.Code);
					// koniec sekcji

					foreach (object item in elements)
					{
						// Items are anonymous objects, so their fields are read by reflection and
						// converted through their string form. Rows with zero quantity are skipped
						// entirely.
						Type itemType = item.GetType();
						int articleId = Convert.ToInt32(itemType.GetProperty("articleId").GetValue(item, null).ToString());
						decimal quantity = Convert.ToDecimal(itemType.GetProperty("quantity").GetValue(item, null).ToString());
						int unitId = Convert.ToInt32(itemType.GetProperty("unitId").GetValue(item, null).ToString());
						if (quantity != decimal.Zero)
						{
							var element = RequestsForSalesService.CreateEmptyElement(requestForSales, articleId, await Manager.Connection.GetPriceTypeIdForArticle(articleId, customerId, 600));
							// Bundle fields are read only when the item type has a bundleId
							// property, which is true only for the bundle shape built in
							// AddInquiryFromCart.
							if (itemType.GetProperty("bundleId") != null)
							{
								element.BundleId = Convert.ToInt32(itemType.GetProperty("bundleId").GetValue(item, null).ToString());
								element.BundleQuantity = Convert.ToDecimal(itemType.GetProperty("bundleQuantity").GetValue(item, null).ToString());
								element.BundleCode = Convert.ToString(itemType.GetProperty("bundleCode").GetValue(item, null).ToString());
							}
						
							// A unitId of 0 keeps the element's default unit. The unit is changed
							// before the quantity so that the quantity applies to the chosen unit,
							// and UpdateElement then commits both.
							if (unitId != 0)
								RequestsForSalesService.ChangeElementUnit(requestForSales, element, unitId);
							RequestsForSalesService.ChangeElementQuantity(requestForSales, element, quantity);
							RequestsForSalesService.UpdateElement(requestForSales, element);
						}
					}

					try
					{
						RequestsForSalesService.SaveToBuffer(requestForSales);
					}
					catch (Exception e)
					{
						// If saving fails, a document still flagged as new is deleted. The error
						// is then rethrown with the numerator text, so attributes are never
						// attached to an unsaved document.
						if (requestForSales.DocumentState.HasFlag(DocumentState.New))
							RequestsForSalesService.DeleteNewDocument(requestForSales);
						throw new Exception($"SaveDocumentError {requestForSales.Numerator.Text} {e.Message}");
					}

					// dodawanie atrybutów
					AddAttributes(requestForSales.Id, (short)SystemObjectTypes.RequestForSales, attributes);

					// Attributes are added only after the save because they need the document id
					// that the save assigns.
					return new object[] { requestForSales.Numerator.Text, requestForSales.Id };
				}
			}
			finally
			{
				_isBusy = false;
			}
		}
		/// <summary>
		/// Creation is refused in demo mode or when the company TIN, trimmed and with dashes
		/// removed ("123-45" becomes "12345"), lacks full access. The refusal returns a localized
		/// DemoMode message as an error response.
		/// </summary>
		public override async Task<RepositoryGenericResponse> AddInquiry(byte languageId, int customerId, int contactId, byte cartId)
		{
			// sprawdzanie licencji
			string sourceKey = await Manager.Connection.GetCompanyTin(IdentityService.GetIdentity().CustomerGroupId, 600);
			if (LicenseHelper.Demo || !AltumApi.IsFullAccess(sourceKey.Trim().Replace("-", "")))
			{
				string message = await Manager.Connection.ExecuteScalarSqlAsync<string>("select CustomerPanel.GetResource(@languageId, 'DemoMode')", new { languageId });
				Logger.Log(message, true);
				return new RepositoryGenericResponse(GenericResponseStatus.Error, new { error = new ErrorMessage(message, true) });
			}
			return await AddInquiryFromCart(languageId, customerId, contactId, cartId);
		}

		/// <summary>
		/// The inquiry from the cart through the ERP API, once the licence allows it (AddInquiry
		/// checks it before).
		/// </summary>
		internal async Task<RepositoryGenericResponse> AddInquiryFromCart(byte languageId, int customerId, int contactId, byte cartId)
		{
			var cartElements = await Manager.Connection.GetCartElements(customerId, contactId, cartId, IdentityService.GetIdentity().CustomerGroupId, 600);

			List<dynamic> elements = new List<dynamic>();

			Insight.Database.Results<dynamic> attributes = await Manager.Connection.GetAttributesToFill(RepositoriesHelper.DictionaryLangId(languageId), customerId, contactId, cartId, Dictionary.InquiryType, 0, IdentityService.GetIdentity().CustomerGroupId, 600);

			foreach (dynamic element in cartElements.Set2)
			{
				// Spaces are removed and "." is replaced by the current culture's decimal
				// separator before parsing. In a comma culture, "1 234.5" becomes "1234,5" and
				// parses as 1234.5.
				decimal quantity = decimal.Parse(element["Quantity"].ToString().Replace(" ", "").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
				if (element["BundleId"] != null)
				{
					//komplet nie może mieć ułamka w ilości
					decimal bundleQuantity = decimal.Parse(element["BundleQuantity"].ToString().Replace(" ", "").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
					// When IsUnitTotal equals 1, the quantity is floored, so 2.7 becomes 2. The
					// unit is the article's default unit, and bundle rows also carry the bundle
					// id, code and quantity.
					elements.Add(new { articleId = (int)element["Id"], quantity = element["IsUnitTotal"].Equals(1) ? Math.Floor(quantity) : quantity, unitId = (int)element["DefaultUnitNo"], bundleId = (int)element["BundleId"], bundleCode = (string)element["BundleCode"], bundleQuantity = bundleQuantity });
				}
				else
				{
					//zwykły element
					elements.Add(new { articleId = (int)element["Id"], quantity = element["IsUnitTotal"].Equals(1) ? Math.Floor(quantity) : quantity, unitId = (int)element["DefaultUnitNo"] });
				}
			}

			try
			{
				// The first row of the first cart set supplies the foreign number and the
				// description. The attribute rows to fill come from the first attribute set.
				var output = await this.AddInquiry(customerId, contactId, (string)cartElements.Set1[0]["SourceNumber"], (string)cartElements.Set1[0]["Description"], elements, attributes.Set1);

				// The cart is closed only after the document is saved, and it is linked to the new
				// document id taken from the second slot of the result array.
				await Manager.Connection.CloseDocument(customerId, contactId, cartId, (int)AltumDocumentType.Inquiry, Convert.ToInt32(output[1]), true, IdentityService.GetIdentity().CustomerGroupId);
				
				return new RepositoryGenericResponse(GenericResponseStatus.Success, output);
			}
			catch (Exception e)
			{
				Logger.Log(e, true);
				return new RepositoryGenericResponse(GenericResponseStatus.Error, new { error = new ErrorMessage(e.Message, false) });
			}
		}

		private void AddAttributes(int objectId, short objectTypeId, IList<dynamic> attributes)
		{
			// An empty attribute list returns before the attribute service is called at all.
			if (attributes.Count == 0)
			{
				return;
			}

			var attData = AttributesService.GetAttributeData(objectId, objectTypeId);

			// When the document has no attribute data yet, a new container bound to this object id
			// and type is created. All rows are then filled and saved in one call.
			if (attData == null)
			{
				attData = new AttributeData();
				attData.AttributeObjectId = objectId;
				attData.AttributeObjectTypeId = objectTypeId;
			}

			foreach (var att in attributes)
			{
				AddAttribute(attData, objectId, objectTypeId, (int)att["AttributeClassId"], att["Value"].ToString(), (short)att["Type"]);
			}

			AttributesService.SaveAttributeValue(attData);
		}

		/// <summary>
		/// Blank values are skipped. Only the first row with the same class id is updated;
		/// otherwise a new row is appended. For rows whose Type is 4, "1" becomes "true" and any
		/// other value becomes "false".
		/// </summary>
		public void AddAttribute(AttributeData attData, int objectId, short objectTypeId, int attributeClassId, string value, short type)
		{
			if (value.Trim() == String.Empty)
			{
				return;
			}

			var attribute = attData.AttributeRowList.FirstOrDefault(x => x.AttributeClassId == attributeClassId);

			if (attribute != null)
			{
				if (attribute.Type == 4)
				{
					attribute.Value = value == "1" ? "true" : "false";
					attribute.ValueName = value == "1" ? "true" : "false";
				}
				else
				{
					attribute.Value = value;
					attribute.ValueName = value;
				}
				// Existing rows are marked dirty so the save picks up the changed value.
				attribute.MarkDirty();
			}
			else
			{
				attribute = ObjectFactory.CreateEntity<AttributeRow>();
				attribute.AttributeClassId = attributeClassId;
				// New rows take their type from RepositoriesHelper.ChangeTypeOnAltum. The Type 4
				// check below therefore tests the converted type, while existing rows are checked
				// against their stored type.
				attribute.Type = RepositoriesHelper.ChangeTypeOnAltum(type);
				attribute.SourceObjectId = 0;
				attribute.DefaultId = 0;
				if (attribute.Type == 4)
				{
					attribute.Value = value == "1" ? "true" : "false";
					attribute.ValueName = value == "1" ? "true" : "false";
				}
				else
				{
					attribute.Value = value;
					attribute.ValueName = value;
				}
				attribute.ValueTranslationId = 0;
				attribute.BinaryData = null;
				attribute.ObjectTypeId = objectTypeId;
				attData.AttributeRowList.Add(attribute);
			}
		}

		public override async Task<bool> RemoveInquiry(int customerId, int inquiryId)
		{
			// This uses the same busy flag as adding, so a removal attempted while an inquiry is
			// being created is refused with false.
			if (_isBusy)
			{
				Logger.Log("Api is busy", true);
                return false;
			}
			_isBusy = true;

			try
			{
				var newDocumentCompanyUnitId = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId, 600);
				using (var companyScope = new PermissionScope(newDocumentCompanyUnitId))
				{
					// The synchronous delete runs on a worker thread while the permission scope
					// opened above is still active.
					var result = await Task.Run(() => Remove(inquiryId));
					return result;
				}
			}
			finally
			{
				_isBusy = false;
			}
		}
		/// <summary>
		/// Deletes the document through the sales-request service. Any exception is logged and
		/// reported as false instead of being thrown.
		/// </summary>
		public bool Remove(int documentId)
		{
			try
			{
				RequestsForSalesService.DeleteDocument(documentId);
				return true;
			}
			catch (Exception e)
			{
				Logger.Log(e, true);
				return false;
			}
		}
		/// <summary>
		/// Configuration is looked up for the current identity's customer id and customer group.
		/// </summary>
		protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
		{
			CpIdentity identity = IdentityService.GetIdentity();
			return await _configurationProvider.GetConfiguration(
				new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
		}
	}
}
