// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of payments (documents of
// Kind "payment": the customer's invoices and other settlements, with DocumentType (the XL type; AltumDocumentType, the
// Altum one), DueDate, Currency, PaymentTypeId (1 the customer owes, 2 the customer is owed), PaymentForm, Paid (the
// amount settled) and, for invoices, Lines; a document without lines is worth its Value). States: 1 unpaid, 2 paid.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        /// <summary>Payments of the customer in the currency (all when none is named) and of the payment type (-1:
        /// any), take + 1 rows; then the totals per currency of all payments found.</summary>
        public ErpResult GetPaymentList(List<ResultIds> ids, byte languageId, int customerId, string currency, short state, short paymentTypeId,
            DateTime dateFrom, DateTime dateTo, int skip, int take, int? customerGroupId, bool isFiltered)
        {
            var payments = Documents("payment", customerId, customerGroupId, ids, isFiltered, state, dateFrom, dateTo)
                .Where(p => string.IsNullOrEmpty(currency) || Same(Field(p, "Currency"), currency))
                .Where(p => paymentTypeId == -1 || Int(Field(p, "PaymentTypeId")) == paymentTypeId)
                .Select(p => PaymentRow(p, languageId)).ToList();
            var totals = payments.GroupBy(p => (string)Field(p, "Currency")).Select(g => Row("Currency", g.Key, "Value", g.Sum(p => (decimal)Field(p, "Value")),
                "Paid", g.Sum(p => (decimal)Field(p, "Paid")), "Remaining", g.Sum(p => (decimal)p["Remaining"]),
                "Overdue", g.Where(p => (int)p["DaysOverdue"] > 0).Sum(p => (decimal)p["Remaining"])));
            return ErpResult.Sets(Page(payments, skip, take), totals);
        }

        /// <summary>A payment document of the type: attributes, attachments, VAT values, header, lines, parameters
        /// and its settlement (value, paid, remaining).</summary>
        public ErpResult GetPaymentDetails(byte languageId, int customerId, int contactId, int documentTypeId, int documentId, int? customerGroupId, bool? showCode)
        {
            var payment = CustomerDocuments("payment", customerId, customerGroupId).FirstOrDefault(d => Int(d["Id"]) == documentId && DocumentType("payment", d) == documentTypeId);
            if (payment == null)
                return ErpResult.Sets(null, null, null, null, null, null, null);
            var settings = _data.Table("globalConfiguration").First();
            var header = PaymentRow(payment, languageId);
            header["DeliveryMethod"] = Field(payment, "DeliveryMethod");
            header["Description"] = Field(payment, "Description");
            header["Precision"] = settings["Precision"];
            header["ShowCode"] = showCode ?? settings["ShowCode"];
            return ErpResult.Sets(Attributes(payment), null, TaxValues(payment), new[] { header }, Lines(payment).Select(l => LineRow(payment, l)), null,
                new[] { Row("Value", Field(header, "Value"), "Paid", Field(header, "Paid"), "Remaining", header["Remaining"], "Currency", Field(header, "Currency")) });
        }

        /// <summary>The currencies of the customer's payments.</summary>
        public ErpResult GetPaymentCurrency(int customerId, int? customerGroupId)
        {
            return ErpResult.Sets(CustomerDocuments("payment", customerId, customerGroupId).Select(p => (string)Field(p, "Currency") ?? "PLN").Distinct()
                .OrderBy(c => c).Select((c, index) => Row("Id", index + 1, "Name", c)));
        }

        private Dictionary<string, object> PaymentRow(Dictionary<string, object> payment, byte languageId)
        {
            var row = DocumentRow("payment", payment, languageId);
            var value = Lines(payment).Count > 0 ? (decimal)row["GrossValue"] : Dec(Field(payment, "Value"));
            var dueDate = Date(Field(payment, "DueDate"));
            row["DueDate"] = dueDate;
            row["PaymentTypeId"] = Field(payment, "PaymentTypeId");
            row["PaymentForm"] = Field(payment, "PaymentForm");
            row["Value"] = value;
            row["Paid"] = Dec(Field(payment, "Paid"));
            row["Remaining"] = value - Dec(Field(payment, "Paid"));
            row["DaysOverdue"] = value > Dec(Field(payment, "Paid")) && dueDate < DateTime.Today ? (DateTime.Today - dueDate).Days : 0;
            return row;
        }
    }
}
