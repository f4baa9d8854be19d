/*
 * Groups one parameter class with the values available for it inside a filter.
 */
using System.Collections.Generic;

namespace CustomerPanel.Data.Model
{
    public class ParameterInfo
    {
        public ParameterClassInfo ClassItem { get;set; } 
        public IEnumerable<ParameterValueInfo> Items { get;set; }
    }
}
