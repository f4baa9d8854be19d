// Stand-in for the search index service: the search itself. Each category searches one table of seed.json (read once
// at start): the articles (Products, Cart: code, name, description, producer, brand; ProductsByCode: the code;
// ArticlesComplaint: code and name), the promotions (Discounts: name, description) or the documents of one kind
// (Orders, Quotes, Inquries, Complaints, Payments, Delivery: number, description). A phrase matches a record when every
// word of it occurs in the record's text (case and Polish diacritics ignored; ProductsByCode: the whole code). Answers
// ResultIds(rank from startIndex, record id), the number found, and isFiltered true for any non-blank phrase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using CustomerPanel.IndexServiceInterface;
using Newtonsoft.Json.Linq;

namespace IndexService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LuceneIndex : ILuceneIndex
    {
        private static readonly Dictionary<Category, string> DocumentKinds = new Dictionary<Category, string>
        {
            { Category.Orders, "order" }, { Category.Quotes, "quote" }, { Category.Inquries, "inquiry" },
            { Category.Complaints, "complaint" }, { Category.Payments, "payment" }, { Category.Delivery, "package" }
        };

        private readonly JObject _seed;

        public LuceneIndex(string seedPath)
        {
            _seed = JObject.Parse(File.ReadAllText(seedPath));
        }

        public int SearchTest(string searchText)
        {
            int total;
            bool isFiltered;
            Search(null, searchText, Category.Products, out total, out isFiltered);
            return total;
        }

        public List<ResultIds> Search(string appId, string phrase, Category type, out int total, out bool isFiltered)
        {
            return SearchWithMerge(appId, phrase, type, 0, out total, out isFiltered);
        }

        public List<ResultIds> SearchWithMerge(string appId, string phrase, Category type, int startIndex, out int total, out bool isFiltered)
        {
            isFiltered = !string.IsNullOrWhiteSpace(phrase);
            var found = isFiltered ? Records(type).Where(r => Matches(r.Value, phrase, type == Category.ProductsByCode)).Select(r => r.Key).ToList() : new List<int>();
            total = found.Count;
            return found.Select((id, rank) => new ResultIds(startIndex + rank, id)).ToList();
        }

        /// <summary>The records of a category: id and searchable text.</summary>
        private IEnumerable<KeyValuePair<int, string>> Records(Category type)
        {
            string kind;
            if (DocumentKinds.TryGetValue(type, out kind))
                return Table("documents").Where(d => (string)d["Kind"] == kind).Select(d => Record(d, "Number", "Description"));
            if (type == Category.Discounts)
                return Table("promotions").Select(p => Record(p, "Name", "Description"));
            if (type == Category.ProductsByCode)
                return Table("articles").Select(a => Record(a, "Code"));
            if (type == Category.ArticlesComplaint)
                return Table("articles").Select(a => Record(a, "Code", "Name"));
            return Table("articles").Select(a => Record(a, "Code", "Name", "Description", "Producer", "Brand"));
        }

        private IEnumerable<JObject> Table(string name)
        {
            return (_seed[name] as JArray ?? new JArray()).OfType<JObject>();
        }

        private static KeyValuePair<int, string> Record(JObject row, params string[] fields)
        {
            return new KeyValuePair<int, string>((int)row["Id"], string.Join(" ", fields.Select(f => (string)row[f] ?? "")));
        }

        private static bool Matches(string text, string phrase, bool whole)
        {
            text = Fold(text);
            phrase = Fold(phrase);
            if (whole)
                return text == phrase;
            return phrase.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).All(text.Contains);
        }

        /// <summary>Lower case without diacritics (ł becomes l).</summary>
        private static string Fold(string value)
        {
            var builder = new StringBuilder();
            foreach (var c in value.Trim().ToLowerInvariant().Replace('ł', 'l').Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            return builder.ToString();
        }
    }
}
