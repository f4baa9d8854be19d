/*
 * Named article filter holding a warehouse, availability and group flags, a group id, selected
 * parameters with their values, and article groups.
 */
using System.Collections.Generic;

namespace CustomerPanel.Data.Model
{
    public class Filter
    {
        public string FilterName { get;set; }
        public IdText Warehouse { get;set; }
        public bool OnlyAvailable { get;set; }
        public int GroupId;
        public bool IsGlobalFilter { get; set; }
        public bool InGroup { get; set; }
        public List<ParameterInfo> Parameters { get; set; }
        public List<ArticleGroup> ArticlesGroups { get; set; }
    }
}
