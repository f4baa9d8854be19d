// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of deliveries (documents of
// Kind "package": AltumDocumentType (Altum's external release; XL's type is the page's, 340), Waybill (a tracking link
// or number, may be empty), Carrier, OrderId (the order shipped) and Lines without prices). States: 1 prepared, 2 on the
// way, 3 delivered.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        /// <summary>Packages of the customer (take + 1 rows).</summary>
        public ErpResult GetPackageList(List<ResultIds> ids, byte languageId, int customerId, int stateId, DateTime dateFrom, DateTime dateTo,
            int skip, int take, int? customerGroupId, bool isFiltered)
        {
            return ErpResult.Sets(Page(Documents("package", customerId, customerGroupId, ids, isFiltered, stateId, dateFrom, dateTo), skip, take)
                .Select(p => PackageRow(p, languageId)));
        }

        /// <summary>A package: header, the order shipped, attributes, images and a page of its lines (take + 1).</summary>
        public ErpResult GetPackageDetails(byte languageId, int customerId, int packageId, int skip, int take, int? customerGroupId, bool? showCode)
        {
            var package = CustomerDocuments("package", customerId, customerGroupId).FirstOrDefault(d => Int(d["Id"]) == packageId);
            if (package == null)
                return ErpResult.Sets(null, null, null, null, null);
            var orders = _data.Table("documents").Where(d => Same(d["Kind"], "order") && Int(d["Id"]) == Int(Field(package, "OrderId")))
                .Select(d => Row("Id", d["Id"], "Number", d["Number"], "Date", Date(d["Date"])));
            var lines = Page(Lines(package).Select(l => LineRow(package, l)), skip, take).ToList();
            if (!(showCode ?? Bool(_data.Table("globalConfiguration").First()["ShowCode"])))
                lines.ForEach(l => l.Remove("Code"));
            return ErpResult.Sets(new[] { PackageRow(package, languageId) }, orders, Attributes(package), null, lines);
        }

        private Dictionary<string, object> PackageRow(Dictionary<string, object> package, byte languageId)
        {
            var row = DocumentRow("package", package, languageId);
            row["Waybill"] = Field(package, "Waybill") ?? string.Empty;
            row["Carrier"] = Field(package, "Carrier");
            row["SourceNumber"] = _data.Table("documents").Where(d => Same(d["Kind"], "order") && Int(d["Id"]) == Int(Field(package, "OrderId")))
                .Select(d => d["Number"]).FirstOrDefault();
            return row;
        }
    }
}
