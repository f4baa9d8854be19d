// Stand-in for Insight.Database (not served by any registry here): reads a command's result sets into the shape a
// method returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Insight.Database
{
    internal static class ResultReader
    {
        public static object Read(IDbCommand command, Type type)
        {
            if (type == typeof(void))
            {
                command.ExecuteNonQuery();
                return null;
            }
            if (IsScalar(type))
                return ConvertScalar(command.ExecuteScalar(), type);
            using (var reader = command.ExecuteReader())
            {
                if (type.IsGenericType && type.Name.StartsWith("Results`"))
                {
                    var results = Activator.CreateInstance(type);
                    var arguments = type.GetGenericArguments();
                    for (int i = 0; i < arguments.Length; i++)
                    {
                        var set = i == 0 || reader.NextResult() ? ReadSet(reader, arguments[i]) : NewList(arguments[i]);
                        type.GetProperty("Set" + (i + 1)).SetValue(results, set);
                    }
                    return results;
                }
                if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
                    return ReadSet(reader, type.GetGenericArguments()[0]);
                return reader.Read() ? ReadRow(reader, type) : null;
            }
        }

        private static IList NewList(Type elementType)
        {
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
        }

        private static IList ReadSet(IDataReader reader, Type elementType)
        {
            var list = NewList(elementType);
            while (reader.Read())
                list.Add(ReadRow(reader, elementType));
            return list;
        }

        private static object ReadRow(IDataReader reader, Type type)
        {
            if (IsScalar(type))
                return ConvertScalar(reader.GetValue(0), type);
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
                values[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            if (type == typeof(object) || typeof(FastExpando).IsAssignableFrom(type))
            {
                var row = (FastExpando)Activator.CreateInstance(type == typeof(object) ? typeof(FastExpando) : type);
                for (int i = 0; i < reader.FieldCount; i++)
                    row[reader.GetName(i)] = values[reader.GetName(i)];
                return row;
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .First(c => c.GetParameters().All(p => values.ContainsKey(p.Name)));
            var item = constructor.Invoke(constructor.GetParameters().Select(p => ConvertScalar(values[p.Name], p.ParameterType)).ToArray());
            // Only the chosen constructor and writable properties are filled, so fields keep their
            // defaults, unlike Insight.Database, which also maps columns to fields.
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && values.ContainsKey(p.Name)))
                property.SetValue(item, ConvertScalar(values[property.Name], property.PropertyType));
            return item;
        }

        private static bool IsScalar(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || underlying == typeof(Guid) || underlying == typeof(byte[]) || underlying == typeof(XDocument);
        }

        internal static object ConvertScalar(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value) || underlying == typeof(object))
                return value;
            if (underlying == typeof(XDocument))
                return XDocument.Parse(value.ToString());
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, Convert.ChangeType(value, Enum.GetUnderlyingType(underlying)));
            return Convert.ChangeType(value, underlying);
        }
    }
}
