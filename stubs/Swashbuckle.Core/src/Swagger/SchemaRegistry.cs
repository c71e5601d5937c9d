// Stand-in for Swashbuckle.Core: turns CLR types into schemas, keeping each complex type once under definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Swashbuckle.Swagger
{
    public class SchemaRegistry
    {
        private static readonly Dictionary<Type, (string Type, string Format)> Primitives = new Dictionary<Type, (string, string)>
        {
            { typeof(string), ("string", null) }, { typeof(char), ("string", null) }, { typeof(Guid), ("string", "uuid") },
            { typeof(bool), ("boolean", null) }, { typeof(byte), ("integer", "int32") }, { typeof(short), ("integer", "int32") },
            { typeof(int), ("integer", "int32") }, { typeof(long), ("integer", "int64") }, { typeof(float), ("number", "float") },
            { typeof(double), ("number", "double") }, { typeof(decimal), ("number", "double") },
            { typeof(DateTime), ("string", "date-time") }, { typeof(DateTimeOffset), ("string", "date-time") }, { typeof(TimeSpan), ("string", null) },
        };

        public IDictionary<string, Schema> Definitions { get; } = new SortedDictionary<string, Schema>();

        public Schema GetOrRegister(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (Primitives.TryGetValue(type, out var primitive))
            {
                return new Schema { type = primitive.Type, format = primitive.Format };
            }
            if (type.IsEnum)
            {
                // Enums become a bare string schema here with no list of allowed values, unlike
                // Swashbuckle.Core, which lists each enum's values.
                return new Schema { type = "string" };
            }
            if (type == typeof(object))
            {
                return new Schema { type = "object" };
            }
            if (typeof(IDictionary).IsAssignableFrom(type) || type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
                return new Schema { type = "object" };
            }
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                var itemType = type.IsArray
                    ? type.GetElementType()
                    : type.GetInterfaces().Concat(new[] { type })
                        .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0] ?? typeof(object);
                return new Schema { type = "array", items = GetOrRegister(itemType) };
            }

            var id = SchemaId(type);
            if (!Definitions.ContainsKey(id))
            {
                var definition = new Schema { type = "object", properties = new SortedDictionary<string, Schema>() };
                Definitions[id] = definition;
                // Public instance properties without index parameters are listed under their CLR
                // names here, unlike Swashbuckle.Core, which takes member names and members from
                // Json.NET's contract for the type.
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
                {
                    definition.properties[property.Name] = GetOrRegister(property.PropertyType);
                }
            }
            return new Schema { @ref = "#/definitions/" + id };
        }

        internal static string SchemaId(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "[" + string.Join(",", type.GetGenericArguments().Select(SchemaId)) + "]";
        }
    }
}
