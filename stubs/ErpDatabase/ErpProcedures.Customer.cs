// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of the customer's data and
// the application frame (customer details with its attachments and addresses, contacts, header, menu) and the binary
// data (attachments and images). Tables: customers, contacts, customerAddresses, attachments, binaryData, menuItems.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Customer

        /// <summary>The customer (set 1), its attachments (set 2), the signed-in contact (set 3) and its addresses
        /// (set 4); nothing when the contact or, in Altum, the customer group does not belong to the customer.</summary>
        public ErpResult GetCustomerDetails(byte languageId, int customerId, int contactId, int? erpLanguageId, int? defaultLanguageId, int? customerGroupId)
        {
            var customer = CustomerInGroup(customerId, customerGroupId);
            var contact = customer == null ? null : ContactById(customerId, contactId);
            if (contact == null)
                return ErpResult.Sets(null, null, null, null);
            var main = Addresses(customerId).FirstOrDefault(a => Same(a["Kind"], "main"));
            return ErpResult.Sets(
                new[] { Row("Id", customerId, "Code", customer["Code"], "Name", customer["Name"], "Tin", customer["Tin"], "Email", customer["Email"],
                    "Street", main?["Street"], "City", main?["City"], "PostCode", main?["PostCode"], "Country", main?["Country"]) },
                _data.Table("attachments").Where(a => Int(a["CustomerId"]) == customerId).Select(a => Row(
                    "Id", a["BinaryDataId"], "Name", a["Name"], "FileName", a["FileName"], "Size", BinaryData(Int(a["BinaryDataId"]))?.Length)),
                new[] { Row("Id", contact["PersonNo"], "Code", contact["Code"], "Name", contact["Name"], "Email", contact["Email"]) },
                Addresses(customerId).Select(a => Row("Id", a["Id"], "Kind", a["Kind"], "Name", a["Name"], "Street", a["Street"],
                    "City", a["City"], "PostCode", a["PostCode"], "Country", a["Country"], "IsDefault", Bool(a["IsDefault"]))));
        }

        /// <summary>The active contacts of the customer (Altum: of a customer in the given group).</summary>
        public ErpResult GetCustomerContacts(int customerId, byte? languageId, int? erpLanguageId, int? defaultLanguageId, int? customerGroupId)
        {
            var rows = CustomerInGroup(customerId, customerGroupId) == null ? Enumerable.Empty<Dictionary<string, object>>()
                : Contacts().Where(k => Int(k["CustomerId"]) == customerId && Bool(k["Active"]));
            return ErpResult.Sets(rows.Select(k => Row("Id", k["PersonNo"], "Code", k["Code"], "Name", k["Name"], "Email", k["Email"])));
        }

        /// <summary>The header: customer and contact with the currency, tolerance and price mode (XL passes them from
        /// its configuration; what is not passed comes from the group's or the global configuration), the customer's
        /// configuration as name/value pairs, the currencies of the prices, the company units of its groups and the
        /// top article groups it may see.</summary>
        public ErpResult GetHeaderParameters(int customerId, int contactId, int? customerGroupId, string sysCurrency, int? tolerance, int? priceMode)
        {
            var customer = CustomerInGroup(customerId, customerGroupId);
            var contact = customer == null ? null : ContactById(customerId, contactId);
            if (contact == null)
                return ErpResult.Sets(null, null, null, null, null);
            var global = _data.Table("globalConfiguration").FirstOrDefault() ?? new Dictionary<string, object>();
            var group = _data.Table("customerGroupConfigurations").FirstOrDefault(g => customerGroupId.HasValue && Int(g["CustomerGroupId"]) == customerGroupId.Value);
            var configuration = _data.Table("customerConfigurations").FirstOrDefault(c => Int(c["CustomerId"]) == customerId) ?? new Dictionary<string, object>();
            var groups = GroupIds(customer).Where(g => !customerGroupId.HasValue || g == customerGroupId.Value).ToList();
            return ErpResult.Sets(
                new[] { Row("CustomerId", customerId, "CustomerCode", customer["Code"], "CustomerName", customer["Name"], "ContactId", contactId,
                    "ContactName", contact["Name"], "ContactEmail", contact["Email"],
                    "SysCurrency", sysCurrency ?? (group != null && group.ContainsKey("SysCurrency") ? group["SysCurrency"] : global["SysCurrency"]),
                    "Tolerance", tolerance ?? Int(global["Tolerance"]), "PriceMode", priceMode ?? Int(global["PriceMode"])) },
                configuration.Where(p => !Same(p.Key, "CustomerId")).Select(p => Row("Name", p.Key, "Value", p.Value)),
                _data.Table("articles").SelectMany(a => (IEnumerable<object>)a["Prices"]).Select(p => (string)((Dictionary<string, object>)p)["Currency"])
                    .Distinct().Select(c => Row("Currency", c)),
                Companies().Where(c => groups.Contains(Int(c["GROUPID"]))).Select(c => Row("Id", c["COMPANYUNITID"], "Name", c["NAME"])),
                _data.Table("articleGroups").Where(g => Int(g["ParentId"]) == 0).Select(g => Row("Id", g["Id"], "Name", g["Name"])));
        }

        /// <summary>The menu entries in order, named in the panel language (the key when it has no text), without
        /// those hidden from the contact.</summary>
        public ErpResult GetMenuItems(byte languageId, int customerId, int contactId, int? customerGroupId)
        {
            if (CustomerInGroup(customerId, customerGroupId) == null || ContactById(customerId, contactId) == null)
                return ErpResult.Sets(new Dictionary<string, object>[0]);
            return ErpResult.Sets(_data.Table("menuItems")
                .Where(m => !((IEnumerable<object>)m["HiddenFrom"]).Cast<Dictionary<string, object>>()
                    .Any(h => Int(h["CustomerId"]) == customerId && Int(h["ContactId"]) == contactId))
                .OrderBy(m => Int(m["Order"]))
                .Select(m => Row("Id", m["Id"], "Name", GetResource(languageId, (string)m["Key"]) ?? m["Key"], "Url", m["Url"], "Order", m["Order"])));
        }

        #endregion

        #region Binary data

        /// <summary>One row of binary data (an attachment or an image): data, extension, size and LastMod, or only
        /// LastMod; nothing when there is no such data.</summary>
        public ErpResult GetBinaryData(int binaryDataid, bool onlyLastMod, bool? fromBinary, int? erpLanguageId, int? defaultLanguageId)
        {
            var row = _data.Table("binaryData").FirstOrDefault(b => Int(b["Id"]) == binaryDataid);
            if (row == null)
                return ErpResult.Sets(new Dictionary<string, object>[0]);
            if (onlyLastMod)
                return ErpResult.Sets(new[] { Row("LastMod", row["LastMod"]) });
            var data = BinaryData(binaryDataid);
            return ErpResult.Sets(new[] { Row("data", data, "extension", row["Extension"], "size", data.Length, "LastMod", row["LastMod"]) });
        }

        #endregion

        #region Helpers of the customer's data

        /// <summary>The customer, when it exists and (a group given) belongs to that group.</summary>
        private Dictionary<string, object> CustomerInGroup(int customerId, int? customerGroupId)
        {
            return Customers().FirstOrDefault(c => Int(c["CustomerId"]) == customerId && (!customerGroupId.HasValue || GroupIds(c).Contains(customerGroupId.Value)));
        }

        private IEnumerable<Dictionary<string, object>> Addresses(int customerId)
        {
            return _data.Table("customerAddresses").Where(a => Int(a["CustomerId"]) == customerId);
        }

        /// <summary>The bytes of binary data (stored in base64), or null.</summary>
        private byte[] BinaryData(int id)
        {
            var row = _data.Table("binaryData").FirstOrDefault(b => Int(b["Id"]) == id);
            return row == null ? null : Convert.FromBase64String((string)row["Data"]);
        }

        #endregion
    }
}
