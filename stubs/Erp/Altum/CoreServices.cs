// Stand-in for the ERP Altum API (namespace Comarch.B2.Core.Interfaces.Presentation): the core services the panel
// gets from Locator.GetService<T>().
using System;
using System.Collections.Generic;
using Comarch.B2.Core.Interfaces.Addresses;
using Comarch.B2.Core.Interfaces.Attributes;
using Comarch.B2.Core.Interfaces.Dictionaries;
using Comarch.B2.Core.Interfaces.Documents.SeriesHolder;
using Comarch.B2.Core.Interfaces.Reports;
using Comarch.B2.Common.Reporting;
using Comarch.B2.Sales.Interfaces.Documents;

namespace Comarch.B2.Core.Interfaces.Presentation
{
    public interface ICustomerService
    {
        Customer GetCustomer(int customerId);
    }

    public interface IContactService
    {
    }

    public interface IUniversalDictionaryService
    {
    }

    public interface ICompanyUnitService
    {
        CompanyUnit GetCompanyUnit(int companyUnitId);
    }

    public interface IDocumentCustomerAddressService
    {
        DocumentAddress GetDefaultCustomerAddress(Customer customer, byte addressType, int documentTypeId);
    }

    public interface INumeratorService
    {
        int GetDefaultNumeratorId(int documentTypeId, int companyUnitId);

        /// <summary>Gives the document a new number from the given numerator.</summary>
        void ReGenerateNumerator(RequestForSales document, int numeratorId);
    }

    public interface ISeriesService
    {
        /// <summary>Throws B2NotFoundException when there is no such series.</summary>
        Serie GetSeriesById(int seriesId);
    }

    public interface IPermissionService
    {
        void CacheUserParameters(CompanyUnit companyUnit);

        List<int> GetDocumentTypeRelatedObjectIds(int documentTypeId, int companyUnitId, SystemObjectTypes objectType);
    }

    public interface IAttributesService
    {
        /// <summary>The attributes of the object, or null when it has none.</summary>
        AttributeData GetAttributeData(int objectId, short objectTypeId);

        void SaveAttributeValue(AttributeData attributeData);
    }

    public interface IPrintingService
    {
        /// <summary>Writes the printout as PDF to the file whose name the callback gives.</summary>
        void ExportToPdf(Printout printout, Func<IPrintableEntity, ReportDetails, string> fileNameCallback);
    }
}
