/*
 * Product availability filters. FilterWithId pairs a stored filter's id with its Filter.
 * FilterWithProfile holds a named profile's search text, warehouse, availability and group flags,
 * parameters and article groups.
 */
using CustomerPanel.Data.Model;
using System.Collections.Generic;

namespace CustomerPanel.Models
{
    public class FilterWithId
    {
        public int FilterId { get; set; }
        public Filter Filter { get; set; }
    }

    public class FilterWithProfile
    {
        public int FilterId { get; set; }
        public string ProfileName { get; set; }
        public string SearchText { get; set; }
        public IdText Warehouse { get; set; }
        public bool OnlyAvailable { get; set; }
        public bool IsGlobalFilter { get; set; }
        public bool InGroup { get; set; }
        public List<ParameterInfo> Parameters { get; set; }
        public List<ArticleGroup> ArticlesGroups { get; set; }
        /// <summary>
        /// GroupId is a field, not a property, and starts at 0.
        /// </summary>
        public int GroupId = 0;
    }
}
