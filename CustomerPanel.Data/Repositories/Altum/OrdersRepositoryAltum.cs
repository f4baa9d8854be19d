/*
 * Turns a customer's cart into an order through a queue that a one-second timer drains, and passes
 * other order steps (API parameters, email parameters, closing a document) straight to
 * Manager.Connection. AddApiOrder puts a request into ordersToAdd under its lock and then polls
 * it. CheckRequest runs on the timer thread, takes a copy of the queue, runs each pending order
 * one after another and stores the result or the exception in the request's Result. The waiting
 * caller then removes the request and returns or rethrows. The attribute helpers write attribute
 * values through the attributes service, and each service is resolved from Locator when first
 * used.
 */
using Comarch.B2.Accounting.Interfaces.Presentation;
using Comarch.B2.Core.Interfaces;
using Comarch.B2.Core.Interfaces.Attributes;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Sales.Interfaces.Presentation;
using Insight.Database;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using System;
using System.Linq.Expressions;
using Comarch.B2.Core.Interfaces.DynamicAttributes;
using Comarch.B2.Sales.Interfaces;
using Comarch.B2.Sales.Interfaces.Entities;
using System.Threading.Tasks;
using Comarch.B2.Common;

namespace CustomerPanel.Data.Repositories.Altum
{
	public partial class OrdersRepositoryAltum : OrdersRepositoryBase
	{
		#region Private fields

		/// <summary>
		/// Backing fields for the service properties below; each stays null until its property is
		/// first read.
		/// </summary>
		private ICustomerService _customerService;
		private ISalesOrderService _salesOrderService;
		private IAttributesService _attributesService;
		private IUniversalDictionaryService _universalDictionaryService;
		private IContactService _contactService;
		private IVatParametersService _vatParametersService;
		private IDocumentCustomerAddressService _documentCustomerAddressService;
		private INumeratorService _numeratorService;
		private IPermissionService _permissionService;
		private ICompanyUnitService _companyUnitService;
		private ISeriesService _seriesService;

		#endregion

		#region Services

		private ICustomerService CustomerService
		{
			// Each property resolves its service from Locator on the first read and returns the
			// cached instance after that.
			get { return _customerService ?? (_customerService = Locator.GetService<ICustomerService>()); }
		}

		private ISalesOrderService SalesOrderService
		{
			get { return _salesOrderService ?? (_salesOrderService = Locator.GetService<ISalesOrderService>()); }
		}

		private IAttributesService AttributesService
		{
			get { return _attributesService ?? (_attributesService = Locator.GetService<IAttributesService>()); }
		}

		private IUniversalDictionaryService UniversalDictionaryService
		{
			get { return _universalDictionaryService ?? (_universalDictionaryService = Locator.GetService<IUniversalDictionaryService>()); }
		}

		private IContactService ContactService
		{
			get { return _contactService ?? (_contactService = Locator.GetService<IContactService>()); }
		}

		private IVatParametersService VatParametersService
		{
			get { return _vatParametersService ?? (_vatParametersService = Locator.GetService<IVatParametersService>()); }
		}

		private IDocumentCustomerAddressService DocumentCustomerAddressService
		{
			get { return _documentCustomerAddressService ?? (_documentCustomerAddressService = Locator.GetService<IDocumentCustomerAddressService>()); }
		}

		private INumeratorService NumeratorService
		{
			get { return _numeratorService ?? (_numeratorService = Locator.GetService<INumeratorService>()); }
		}

		private IPermissionService PermissionService
		{
			get { return _permissionService ?? (_permissionService = Locator.GetService<IPermissionService>()); }
		}

		private ICompanyUnitService CompanyUnitService
		{
			get { return _companyUnitService ?? (_companyUnitService = Locator.GetService<ICompanyUnitService>()); }
		}

		private ISeriesService SeriesService
		{
			get { return _seriesService ?? (_seriesService = Locator.GetService<ISeriesService>()); }
		}
		#endregion

		/// <summary>
		/// Shared by request threads and the timer thread, so every access locks on it. An entry
		/// stays in the list until its waiting AddApiOrder removes it, so a finished but
		/// uncollected entry still blocks a second submission with the same key.
		/// </summary>
		private List<AddOrderRequest> ordersToAdd = new List<AddOrderRequest>();
		/// <summary>
		/// True while a timer tick is working through its snapshot of the queue.
		/// </summary>
		private bool _isBusy;
		private Timer timer;
		
		#region Constructor
		public OrdersRepositoryAltum(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator) : base(manager, cartRepository, configurationProvider, getAttachmentHashGenerator)
		{
			// The timer starts as soon as an instance is built and raises Elapsed every 1000 ms on
			// a thread-pool thread.
			timer = new Timer(1000);
			timer.Elapsed += CheckRequest;
			timer.AutoReset = true;
			timer.Enabled = true;
		}
		#endregion

		#region Public methods


		protected override async Task<Results<object, object, object, object>> AddOrderOrGetApiParameters(byte languageId, int customerId, int contactId,
			byte cartId, IReadOnlyDictionary<string, object> configuration = null)
		{
			// The application language id is cast to ApplicationLanguage and mapped to the ERP
			// language id that the connection call expects.
			var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

			// The customer group comes from the current identity rather than from the caller.
			var results = await Manager.Connection.AddOrderOrGetApiParameters(customerId, contactId, cartId, erpLanguageId, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
			return results;
		}

		public override async Task<Results<object, object, object>> GetParametersToEmail(byte languageId, int customerId,
			int contactId, int orderId)
		{
			var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
			// Both the application language id and the mapped ERP id are passed on, with
			// Dictionary.OrderType as the document type.
			var results = await Manager.Connection.GetParametersToEmail(languageId, customerId, contactId, Dictionary.OrderType, orderId, erpLanguageId, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
			return results;
		}

		private void CheckRequest(object source, ElapsedEventArgs e)
		{
			try
			{
				// AutoReset fires every second even while a previous tick is still working; this
				// flag, tested and set under the queue's lock, makes an overlapping tick return at
				// once instead of running orders twice.
				AddOrderRequest[] snapshot;
				lock (ordersToAdd)
				{
					if (_isBusy)
						return;
					if (ordersToAdd.Count == 0)
						return;
					_isBusy = true;
					// The queue is copied under the lock so the slow order calls below run without
					// holding it. Requests added during a tick wait for the next tick.
					snapshot = new AddOrderRequest[ordersToAdd.Count];
					ordersToAdd.CopyTo(snapshot);
				}

				foreach (var request in snapshot)
				{
					// Entries that already have a Result are only waiting for their caller to
					// collect them, so they are skipped.
					if (request.Result == null)
					{
						AddOrderRequest item;
						// Looks the key up again under the lock to confirm the entry is still
						// queued before working on it.
						lock (ordersToAdd)
							item = ordersToAdd.FirstOrDefault(x =>
							x.CartId == request.CartId && x.ContactId == request.ContactId && x.CustomerId == request.CustomerId && x.CustomerGroupId == request.CustomerGroupId);
						if (item != null)
						{
							try
							{
								// Blocking on .Result keeps the timer thread on one order at a
								// time, in snapshot order. If the call fails, the exception caught
								// below is the AggregateException that wraps the original error.
								var result = ExecuteAddApiOrder(request.LanguageId, request.CustomerId, request.ContactId, request.CartId, request.Items, request.CustomerGroupId).Result;
								item.Result = result;
							}
							catch(Exception err)
							{
								// Storing the exception ends the caller's polling, and AddApiOrder
								// rethrows it wrapped.
								item.Result = err;
							}
							
						}
					}
				}
				_isBusy = false;
			}
			catch(Exception ex)
			{
				// After an unexpected error the flag is cleared, so the next tick retries every
				// queued request that still has no Result.
				Logger.Log(ex);
				_isBusy = false;
			}
		
		}

		private async Task<Results<object>> ExecuteAddApiOrder(byte languageId, int customerId, int contactId,
			byte cartId, Results<object, object, object, object> items, int customerGroupId)
		{
			// languageId goes through unmapped, unlike AddOrderOrGetApiParameters, which converts
			// it to the ERP id.
			return await Manager.Connection.AddApiOrder(languageId, customerId, contactId, cartId, customerGroupId);
		}

		/// <summary>
		/// Queues the cart and waits until the timer has processed it. The queue key is cart,
		/// contact, customer and customer group; a second submission with the same key throws
		/// straight away. Every use of the queue holds its lock, as the timer's thread uses it too.
		/// </summary>
		public override async Task<Results<object>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, Results<object, object, object, object> items)
		{
			// Read on the caller's thread and stored in the request; the timer thread then uses
			// the stored value.
			var customerGroupId = IdentityService.GetIdentity().CustomerGroupId;
			lock (ordersToAdd)
			{
				if (ordersToAdd.Exists(req =>
					req.CartId == cartId && req.ContactId == contactId && req.CustomerId == customerId && req.CustomerGroupId == customerGroupId))
					throw new Exception("Cart has already been added to generation buffer");
				ordersToAdd.Add(new AddOrderRequest
				{
					LanguageId = languageId,
					CartId = cartId,
					ContactId = contactId,
					CustomerId = customerId,
					Items = items,
					CustomerGroupId = customerGroupId
				});
			}
			AddOrderRequest request;
			do
			{
				// Polls at the timer's own interval, so even a fast order takes at least one
				// second to return.
				await Task.Delay(1000);
				lock (ordersToAdd)
					request = ordersToAdd.FirstOrDefault(req => req.CartId == cartId && req.ContactId == contactId && req.CustomerId == customerId && req.CustomerGroupId == customerGroupId);
			} while (request != null && request.Result == null);
			lock (ordersToAdd)
				ordersToAdd.Remove(request);
			// For example, a failed connection call is stored as an AggregateException and comes
			// out here as "Order generation failed" with it as the inner exception. Any other
			// non-Results value makes the method return null.
			if (request.Result is Exception)
				throw new Exception("Order generation failed", (Exception)request.Result);
			return request.Result as Results<object>;
		}

		public override async Task<Results<object>> CloseDocument(int customerId, int contactId, byte cartId, int documentTypeId, int documentId,
			bool getDocumentNumber)
		{
			// Passes the request straight to the connection, with the customer group taken from
			// the current identity.
			var results =
				await Manager.Connection.CloseDocument(customerId, contactId, cartId, documentTypeId, documentId, getDocumentNumber, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
			return results;
		}


		/// <summary>
		/// Loads the object's attribute data, or starts an empty set for the object if there is
		/// none, then applies every entry and saves once. Each dynamic entry needs the keys
		/// AttributeClassId (int), Value and Type (short), because the casts require those exact
		/// types.
		/// </summary>
		private void AddAttributes(int objectId, short objectTypeId, IList<dynamic> attributes)
		{
			var count = attributes.Count;
			// With an empty list nothing is loaded or saved.
			if (count == 0)
				return;

			var attData = AttributesService.GetAttributeData(objectId, objectTypeId);

			if (attData == null)
			{
				attData = new AttributeData();
				attData.AttributeObjectId = objectId;
				attData.AttributeObjectTypeId = objectTypeId;
			}

			foreach (var attribute in attributes)
				AddAttribute(attData, objectId, objectTypeId, (int)attribute["AttributeClassId"],
					attribute["Value"].ToString(), (short)attribute["Type"]);

			AttributesService.SaveAttributeValue(attData);
		}

		/// <summary>
		/// Changes attData in memory only, and the caller is responsible for saving it. Values that
		/// are empty or only whitespace leave the data unchanged.
		/// </summary>
		public void AddAttribute(AttributeData attData, int objectId, short objectTypeId, int attributeClassId, string value, short type)
		{
			if (value.Trim() == string.Empty)
				return;
			// An existing row for the attribute class is updated in place and keeps its own Type.
			// Only a new row gets its type converted by ChangeTypeOnAltum.
			var record = attData.AttributeRowList.FirstOrDefault(x => x.AttributeClassId == attributeClassId);
			if (record != null)
			{
				// Type 4 holds a boolean: "1" becomes "true", and any other text, such as "0" or
				// "yes", becomes "false".
				if (record.Type == 4)
				{
					record.Value = value == "1" ? "true" : "false";
					record.ValueName = value == "1" ? "true" : "false";
				}
				else
				{
					record.Value = value;
					record.ValueName = value;
				}
				// Marks the changed row dirty so the later save writes it.
				record.MarkDirty();
			}
			else
			{
				record = ObjectFactory.CreateEntity<AttributeRow>();
				record.AttributeClassId = attributeClassId;
				record.Type = RepositoriesHelper.ChangeTypeOnAltum(type);
				// A new row starts with zero source, default and translation ids and no binary
				// data.
				record.SourceObjectId = 0;
				record.DefaultId = 0;
				if (record.Type == 4)
				{
					record.Value = value == "1" ? "true" : "false";
					record.ValueName = value == "1" ? "true" : "false";
				}
				else
				{
					record.Value = value;
					record.ValueName = value;
				}
				record.ValueTranslationId = 0;
				record.BinaryData = null;
				record.ObjectTypeId = objectTypeId;
				attData.AttributeRowList.Add(record);
			}

		}

		/// <summary>
		/// Tries a direct update first and falls back to adding a new row and saving it only when
		/// that reports no update. Blank values are ignored. A caller can await the save and see its errors.
		/// </summary>
		public async Task AddAttribute(int objectId, short objectTypeId, int attributeClassId, string value, short type)
		{
			if (value.Trim() == string.Empty)
				return;

			// Tries a direct update through the connection first; true means a row was updated
			// there.
			var isupdate = await UpdateAltumAttribute(objectId, objectTypeId, attributeClassId, value, type);

			if (isupdate)
				return;

			// The fallback loads the object's attribute data, or creates it if there is none, and
			// appends one new row.
			var attData = AttributesService.GetAttributeData(objectId, objectTypeId);

			if (attData == null)
			{
				attData = new AttributeData();
				attData.AttributeObjectId = objectId;
				attData.AttributeObjectTypeId = objectTypeId;
			}

			var record = ObjectFactory.CreateEntity<AttributeRow>();
			record.AttributeClassId = attributeClassId;
			record.Type = RepositoriesHelper.ChangeTypeOnAltum(type);
			// As in the other overload, type 4 maps "1" to "true" and anything else to "false".
			if (record.Type == 4)
			{
				record.Value = value == "1" ? "true" : "false";
				record.ValueName = value == "1" ? "true" : "false";
			}
			else
			{
				record.Value = value;
				record.ValueName = value;
			}
			record.ObjectTypeId = objectTypeId;

			attData.AttributeRowList.Add(record);

			AttributesService.SaveAttributeValue(attData);

		}

		#endregion

		/// <summary>
		/// Thin wrapper that passes the raw type code, not the one converted by ChangeTypeOnAltum,
		/// to the connection call.
		/// </summary>
		private async Task<bool> UpdateAltumAttribute(int objectId, short objectTypeId, int attributeClassId, string value, short type)
		{
			var result = await Manager.Connection.UpdateAltumAttribute(objectId, objectTypeId, attributeClassId, value, type);

			return result;
		}
	}
}
