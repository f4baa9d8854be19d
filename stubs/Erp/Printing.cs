// Stand-in for the ERP itself behind its APIs: the ERP data that the XL API and the Altum API read (the tables of the
// ERP database stand-in, registered in ErpStore when it loads them) and the ERP's print renderer, which writes a document
// of that data as a plain one-page PDF (number, date, customer, lines, total).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Erp
{
    public static class Store
    {
        private static object SyncRoot
        {
            get { return ErpStore.Last.SyncRoot; }
        }

        private static IEnumerable<IDictionary<string, object>> Table(string name)
        {
            return ErpStore.Last.Table(name);
        }

        /// <summary>The kind of document (seed "documents") an ERP document type stands for: the XL types (the order
        /// 960 and its print type 9472, the quote 8960, the inquiry 11008, the complaint 3584, the payments of the page
        /// 737: the sales invoice 2033 and its correction 2041, the delivery 340) and the Altum types (13, 47, 54, 80,
        /// the sales invoice 8, its value and quantity corrections 10 and 11, the external release 28); null for any
        /// other type.</summary>
        public static string Kind(int documentTypeId)
        {
            switch (documentTypeId)
            {
                case 960: case 9472: case 13: return "order";
                case 8960: case 47: return "quote";
                case 11008: case 54: return "inquiry";
                case 3584: case 80: return "complaint";
                case 737: case 2033: case 2041: case 8: case 10: case 11: return "payment";
                case 340: case 28: return "package";
                default: return null;
            }
        }

        /// <summary>A copy of the document of that type and id, or null.</summary>
        public static IDictionary<string, object> Document(int documentTypeId, int id)
        {
            lock (SyncRoot)
            {
                var document = Find(documentTypeId, id);
                return document == null ? null : new Dictionary<string, object>(document);
            }
        }

        /// <summary>The ERP's operators (Ident, Password).</summary>
        public static IList<IDictionary<string, object>> Operators()
        {
            lock (SyncRoot)
                return Table("operators").Select(o => (IDictionary<string, object>)new Dictionary<string, object>(o)).ToList();
        }

        /// <summary>Writes the document of that type and id as a one-page PDF; false when there is no such document.</summary>
        public static bool Print(int documentTypeId, int id, string path)
        {
            lock (SyncRoot)
            {
                var document = Find(documentTypeId, id);
                if (document == null)
                    return false;
                var kind = Kind(documentTypeId);
                var customer = Row("customers", "CustomerId", document["CustomerId"]);
                var text = new List<string>
                {
                    CultureInfo.InvariantCulture.TextInfo.ToTitleCase(kind) + " " + document["Number"],
                    "Date: " + (document["Date"] is DateTime ? ((DateTime)document["Date"]).ToString("yyyy-MM-dd") : document["Date"]),
                    "Customer: " + customer?["Code"] + " - " + customer?["Name"] + ", TIN " + customer?["Tin"],
                    ""
                };
                decimal total = 0;
                foreach (IDictionary<string, object> line in (IEnumerable)document["Lines"])
                {
                    var article = Row("articles", "Id", line["ArticleId"]);
                    var unit = ((IEnumerable)article?["Units"] ?? new object[0]).Cast<IDictionary<string, object>>()
                        .FirstOrDefault(u => Convert.ToInt32(u["No"]) == Convert.ToInt32(line["UnitNo"]));
                    var entry = string.Format(CultureInfo.InvariantCulture, "{0}. {1} {2}: {3} {4}",
                        line["No"], article?["Code"], article?["Name"], line["Quantity"], unit?["Name"]);
                    if (!line.ContainsKey("Price"))
                    {
                        // A delivery's lines have no prices.
                        text.Add(entry);
                        continue;
                    }
                    var value = Convert.ToDecimal(line["Quantity"]) * Convert.ToDecimal(line["Price"]);
                    total += value;
                    text.Add(string.Format(CultureInfo.InvariantCulture, "{0} x {1:0.00} = {2:0.00}", entry, line["Price"], value));
                }
                if (document.ContainsKey("Value"))
                    text.Add(string.Format(CultureInfo.InvariantCulture, "Value: {0:0.00}", document["Value"]));
                else if (kind != "package")
                    text.Add(string.Format(CultureInfo.InvariantCulture, "Total net: {0:0.00}", total));
                File.WriteAllBytes(path, Pdf(text));
                return true;
            }
        }

        /// <summary>The document of the kind of that type and of that id. A document with types of its own (seed
        /// DocumentType for XL, AltumDocumentType for Altum) is found by those and by the type of its list page (737
        /// payments, 340 deliveries) only.</summary>
        private static IDictionary<string, object> Find(int documentTypeId, int id)
        {
            var kind = Kind(documentTypeId);
            return Table("documents").Where(d => Equals(d["Kind"], kind) && Convert.ToInt32(d["Id"]) == id).FirstOrDefault(d =>
            {
                var own = new[] { "DocumentType", "AltumDocumentType" }.Where(d.ContainsKey).Select(t => Convert.ToInt32(d[t])).ToList();
                return own.Count == 0 || own.Contains(documentTypeId) || documentTypeId == 737 || documentTypeId == 340;
            });
        }

        private static IDictionary<string, object> Row(string table, string key, object value)
        {
            return Table(table).FirstOrDefault(r => Convert.ToInt32(r[key]) == Convert.ToInt32(value));
        }

        /// <summary>A PDF of one A4 page with the lines in Helvetica (letters outside Latin-1 lose their marks).</summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var content = new StringBuilder("BT /F1 11 Tf 50 800 Td 16 TL\n");
            foreach (var line in lines)
                content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            content.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding("iso-8859-1").GetBytes(pdf.ToString());
        }

        private static string Escape(string text)
        {
            var plain = new StringBuilder();
            foreach (var c in text.Replace('ł', 'l').Replace('Ł', 'L').Normalize(NormalizationForm.FormD))
                if (c < 256 && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    plain.Append(c == '(' || c == ')' || c == '\\' ? "\\" + c : c.ToString());
            return plain.ToString();
        }
    }
}
