// Stand-in for the ERP Altum API (namespace Comarch.B2.Core.Interfaces.Presentation): the core services an inquiry
// (request for sales) needs, over the ERP data of ErpTables: customers, their addresses, company units, document
// series and the series a company unit may use.
using System.Collections.Generic;
using System.Linq;
using Comarch.B2.Common;
using Comarch.B2.Core.Interfaces.Addresses;
using Comarch.B2.Core.Interfaces.Dictionaries;
using Comarch.B2.Core.Interfaces.Documents.SeriesHolder;

namespace Comarch.B2.Core.Interfaces.Presentation
{
    public class CustomerDataService : ICustomerService, IDocumentCustomerAddressService, ISeriesService, ICompanyUnitService, IPermissionService
    {
        private CompanyUnit _cachedCompanyUnit;

        public Customer GetCustomer(int customerId)
        {
            var customer = Find("customers", "CustomerId", customerId);
            return new Customer { Id = customerId, CustomerDataId = ErpTables.Int(customer["CustomerId"]) };
        }

        /// <summary>The customer's address (of its current data when addressType is CustomerDataAddress).</summary>
        public DocumentAddress GetDefaultCustomerAddress(Customer customer, byte addressType, int documentTypeId)
        {
            return new DocumentAddress { Id = addressType == (byte)CustomerType.CustomerDataAddress ? customer.CustomerDataId : customer.Id };
        }

        public Serie GetSeriesById(int seriesId)
        {
            var series = Find("series", "Id", seriesId);
            return new Serie { ID = seriesId, Code = (string)series["Code"] };
        }

        public CompanyUnit GetCompanyUnit(int companyUnitId)
        {
            Find("companies", "COMPANYUNITID", companyUnitId);
            return new CompanyUnit { Id = companyUnitId };
        }

        public void CacheUserParameters(CompanyUnit companyUnit)
        {
            _cachedCompanyUnit = companyUnit;
        }

        /// <summary>The series of the document type, once the parameters of the company unit are cached.</summary>
        public List<int> GetDocumentTypeRelatedObjectIds(int documentTypeId, int companyUnitId, SystemObjectTypes objectType)
        {
            if (_cachedCompanyUnit == null || _cachedCompanyUnit.Id != companyUnitId || objectType != SystemObjectTypes.SeriesCashRegister)
                return null;
            lock (ErpTables.SyncRoot)
                return ErpTables.Table("series").Where(s => ErpTables.Int(s["DocumentType"]) == documentTypeId).Select(s => ErpTables.Int(s["Id"])).ToList();
        }

        /// <summary>The row whose column holds the id; B2NotFoundException when there is none.</summary>
        private static Dictionary<string, object> Find(string table, string column, int id)
        {
            lock (ErpTables.SyncRoot)
            {
                var row = ErpTables.Table(table).FirstOrDefault(r => ErpTables.Int(r[column]) == id);
                if (row == null)
                    throw new B2NotFoundException(table + " " + id);
                return row;
            }
        }
    }
}
