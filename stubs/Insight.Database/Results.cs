// Stand-in for Insight.Database (not served by any registry here): the result sets of one stored procedure call.
// Results<T1..Tn> derives from Results<T1..Tn-1>; each converts implicitly to the shape with object type arguments of
// its own and of every lower number of sets (the object keeps all its sets).
using System.Collections.Generic;
using System.Linq;

namespace Insight.Database
{
    public class Results<T1>
    {
        public IList<T1> Set1 { get; internal set; }

        public static implicit operator Results<object>(Results<T1> results)
        {
            if (results == null)
                return null;
            return new Results<object>
            {
                Set1 = results.Set1?.Cast<object>().ToList()
            };
        }
    }

    public class Results<T1, T2> : Results<T1>
    {
        public IList<T2> Set2 { get; internal set; }

        public static implicit operator Results<object, object>(Results<T1, T2> results)
        {
            if (results == null)
                return null;
            return new Results<object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object>(Results<T1, T2> results)
        {
            return (Results<object, object>)results;
        }
    }

    public class Results<T1, T2, T3> : Results<T1, T2>
    {
        public IList<T3> Set3 { get; internal set; }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3> results)
        {
            return (Results<object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3> results)
        {
            return (Results<object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4> : Results<T1, T2, T3>
    {
        public IList<T4> Set4 { get; internal set; }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4> results)
        {
            return (Results<object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4> results)
        {
            return (Results<object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4> results)
        {
            return (Results<object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5> : Results<T1, T2, T3, T4>
    {
        public IList<T5> Set5 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5> results)
        {
            return (Results<object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5> results)
        {
            return (Results<object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5> results)
        {
            return (Results<object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5> results)
        {
            return (Results<object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6> : Results<T1, T2, T3, T4, T5>
    {
        public IList<T6> Set6 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            return (Results<object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            return (Results<object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            return (Results<object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            return (Results<object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6> results)
        {
            return (Results<object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7> : Results<T1, T2, T3, T4, T5, T6>
    {
        public IList<T7> Set7 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7> results)
        {
            return (Results<object, object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7, T8> : Results<T1, T2, T3, T4, T5, T6, T7>
    {
        public IList<T8> Set8 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList(),
                Set8 = results.Set8?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7, T8> results)
        {
            return (Results<object, object, object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> : Results<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public IList<T9> Set9 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList(),
                Set8 = results.Set8?.Cast<object>().ToList(),
                Set9 = results.Set9?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : Results<T1, T2, T3, T4, T5, T6, T7, T8, T9>
    {
        public IList<T10> Set10 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList(),
                Set8 = results.Set8?.Cast<object>().ToList(),
                Set9 = results.Set9?.Cast<object>().ToList(),
                Set10 = results.Set10?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        public IList<T11> Set11 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList(),
                Set8 = results.Set8?.Cast<object>().ToList(),
                Set9 = results.Set9?.Cast<object>().ToList(),
                Set10 = results.Set10?.Cast<object>().ToList(),
                Set11 = results.Set11?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object>)results;
        }
    }

    public class Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> : Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
    {
        public IList<T12> Set12 { get; internal set; }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            if (results == null)
                return null;
            return new Results<object, object, object, object, object, object, object, object, object, object, object, object>
            {
                Set1 = results.Set1?.Cast<object>().ToList(),
                Set2 = results.Set2?.Cast<object>().ToList(),
                Set3 = results.Set3?.Cast<object>().ToList(),
                Set4 = results.Set4?.Cast<object>().ToList(),
                Set5 = results.Set5?.Cast<object>().ToList(),
                Set6 = results.Set6?.Cast<object>().ToList(),
                Set7 = results.Set7?.Cast<object>().ToList(),
                Set8 = results.Set8?.Cast<object>().ToList(),
                Set9 = results.Set9?.Cast<object>().ToList(),
                Set10 = results.Set10?.Cast<object>().ToList(),
                Set11 = results.Set11?.Cast<object>().ToList(),
                Set12 = results.Set12?.Cast<object>().ToList()
            };
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object, object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }

        public static implicit operator Results<object>(Results<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> results)
        {
            return (Results<object, object, object, object, object, object, object, object, object, object, object, object>)results;
        }
    }
}
