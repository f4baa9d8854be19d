// Stand-in for Insight.Database (not served by any registry here): the [Sql] attribute that names the schema of the
// stored procedures behind an interface made by As<T>().
using System;

namespace Insight.Database
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method)]
    public class SqlAttribute : Attribute
    {
        public string Schema { get; set; }
    }
}
