// Stand-in for the ERP Altum API (namespaces Comarch.B2.Core*): the core data types, enums and scopes that the panel
// uses. The core services are in CoreServices.cs.
using System;
using System.Collections.Generic;
using Comarch.B2.Common.Reporting;
using Comarch.B2.Core.Interfaces.DynamicAttributes;

namespace Comarch.B2.Core
{
    /// <summary>
    /// Thrown when a requested object does not exist.
    /// </summary>
    public class B2NotFoundException : Exception
    {
        public B2NotFoundException()
        {
        }

        public B2NotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Comarch.B2.Core.Interfaces
{
    /// <summary>
    /// Kinds of system objects (ids of the stand-in).
    /// </summary>
    public enum SystemObjectTypes : short
    {
        SeriesCashRegister = 1,
        RequestForSales = 54
    }
}

namespace Comarch.B2.Core.Interfaces.Security
{
    /// <summary>
    /// Runs the ERP calls made inside it in the context of one company unit.
    /// </summary>
    public class PermissionScope : IDisposable
    {
        public PermissionScope(int companyUnitId)
        {
            CompanyUnitId = companyUnitId;
        }

        public int CompanyUnitId { get; private set; }

        public void Dispose()
        {
        }
    }
}

namespace Comarch.B2.Core.Interfaces.Dictionaries
{
    public class Customer
    {
        public int Id { get; set; }
        public int CustomerDataId { get; set; }
    }

    public class CompanyUnit
    {
        public int Id { get; set; }
    }
}

namespace Comarch.B2.Core.Interfaces.Addresses
{
    /// <summary>
    /// Kind of a customer's address; passed to the address service as a byte.
    /// </summary>
    public enum CustomerType : byte
    {
        CustomerAddress = 0,
        CustomerDataAddress = 1
    }

    /// <summary>
    /// An address as placed on a document.
    /// </summary>
    public class DocumentAddress
    {
        public int Id { get; set; }
    }
}

namespace Comarch.B2.Core.Interfaces.Documents.SeriesHolder
{
    /// <summary>
    /// A document series.
    /// </summary>
    public class Serie
    {
        public int ID { get; set; }
        public string Code { get; set; }
    }
}

namespace Comarch.B2.Core.Interfaces.Numerator
{
    /// <summary>
    /// Parts of a document number that can be changed.
    /// </summary>
    public enum NumeratorFunctions
    {
        DocumentSeries
    }
}

namespace Comarch.B2.Core.Interfaces.Numerator.NumeratorHolder
{
    /// <summary>
    /// The number of one document: the numerator it comes from and its text.
    /// </summary>
    public class Numerator
    {
        public int NumeratorId { get; set; }
        public string Text { get; set; }

        public bool IsObserving { get; private set; }

        /// <summary>From now on a change of a part of the number changes the number's text.</summary>
        public void StartObservingEntity()
        {
            IsObserving = true;
        }

        /// <summary>Replaces the series (the text's first part, before "/"); false when nothing observes the
        /// number.</summary>
        public bool TryChangeModuleValue(Comarch.B2.Core.Interfaces.Numerator.NumeratorFunctions function, string value)
        {
            if (!IsObserving || Text == null)
                return false;
            var parts = Text.Split('/');
            parts[0] = value;
            Text = string.Join("/", parts);
            return true;
        }
    }
}

namespace Comarch.B2.Core.Interfaces.DynamicAttributes
{
    /// <summary>
    /// Base of attribute entities: tracks whether the entity was changed and must be saved.
    /// </summary>
    public abstract class AttributeEntity
    {
        public bool IsDirty { get; private set; }

        public void MarkDirty()
        {
            IsDirty = true;
        }
    }
}

namespace Comarch.B2.Core.Interfaces.Attributes
{
    /// <summary>
    /// The attributes of one object.
    /// </summary>
    public class AttributeData
    {
        public int AttributeObjectId { get; set; }
        public short AttributeObjectTypeId { get; set; }
        public List<AttributeRow> AttributeRowList { get; set; } = new List<AttributeRow>();
    }

    /// <summary>
    /// One attribute value of an object.
    /// </summary>
    public class AttributeRow : AttributeEntity
    {
        public int AttributeClassId { get; set; }
        public int Type { get; set; }
        public string Value { get; set; }
        public string ValueName { get; set; }
        public int SourceObjectId { get; set; }
        public int DefaultId { get; set; }
        public int ValueTranslationId { get; set; }
        public byte[] BinaryData { get; set; }
        public short ObjectTypeId { get; set; }
    }
}

namespace Comarch.B2.Core.Interfaces.Reports
{
    /// <summary>
    /// What is printed: one or more entities.
    /// </summary>
    public class Printout
    {
        public IList<IPrintableEntity> Entities { get; private set; }

        public static Printout Multiple(params IPrintableEntity[] entities)
        {
            return new Printout { Entities = new List<IPrintableEntity>(entities) };
        }
    }

    /// <summary>
    /// The report an entity is printed with.
    /// </summary>
    public class ReportDetails
    {
        public string Name { get; set; }
    }
}

namespace Comarch.B2.Core.Interfaces.Exceptions
{
    /// <summary>
    /// Thrown when accepting a document would exceed the customer's credit limit.
    /// </summary>
    public class B2CreditLimitExceeded : Exception
    {
        public B2CreditLimitExceeded(string message) : base(message)
        {
        }
    }
}
