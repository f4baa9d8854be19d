// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedure of the print parameters.
// Tables: xlApiLogin (the XL API operator the panel works as, its password stored encoded as the ERP stores
// it, the database and the key server) and documents (their kind by the ERP's document type, Erp.Store.Kind).
using System.Collections.Generic;
using System.Linq;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Print

        /// <summary>The print settings with the document's id and number (set 1) and its lines (set 2); nothing when
        /// the document of that type and id is not the customer's.</summary>
        public ErpResult GetPrintParameters(int customerId, int documentTypeId, int documentId)
        {
            var kind = Erp.Store.Kind(documentTypeId);
            var document = _data.Table("documents").FirstOrDefault(d => Same(d["Kind"], kind) && Int(d["Id"]) == documentId && Int(d["CustomerId"]) == customerId);
            if (document == null)
                return ErpResult.Sets(null, null);
            var settings = _data.Table("xlApiLogin").FirstOrDefault() ?? new Dictionary<string, object>();
            return ErpResult.Sets(
                new[] { Row("Operator", settings["Operator"], "Password", settings["Password"], "Database", settings["Database"], "KeyServer", settings["KeyServer"],
                    "DocumentId", document["Id"], "Number", document["Number"]) },
                ((IEnumerable<object>)document["Lines"]).Cast<Dictionary<string, object>>().Select(l => Row("No", l["No"], "ArticleId", l["ArticleId"], "Manual", false)));
        }

        #endregion
    }
}
