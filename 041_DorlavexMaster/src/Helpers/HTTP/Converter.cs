/*
 * Fills a DataTable with one row per object of a JSON array. Each object's properties, with nested
 * values treated by the handling settings, are gathered into a case-insensitive map from column
 * name to token. Each table column then takes its matching token, converted to the column's data
 * type. The table's columns must exist beforehand; this code adds none.
 */
using Dorlavex.SharedModels.CustomActions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Dorlavex.Master.Helpers.HTTP
{
    /// <summary>
    /// Flattens each object of a JSON array into one row. A property fills the column of the same
    /// name; a nested object or array is ignored, kept as JSON text, or split into columns named
    /// parent + delimiter + child (arrays: the index). Values with no matching column are dropped.
    /// </summary>
    public class Converter : IConverter
    {
        public ArrayValueHandling ArrayValueHandling { get; set; }
        public string ArrayValueHandlingDelimiter { get; set; } = ";";
        public string ColumnNameDelimiter { get; set; } = "_";
        public ObjectValueHandling ObjectValueHandling { get; set; }

        public void Fill(JArray array, DataTable dataTable)
        {
            foreach (var item in array)
            {
                // Because names are case-insensitive, property "Name" fills column "name". When
                // two names differ only in case, the later one wins.
                var values = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
                if (item is JObject jObject)
                {
                    foreach (var property in jObject.Properties())
                    {
                        AddValue(values, property.Name, property.Value);
                    }
                }
                else
                {
                    // A non-object item, such as a number, stops the fill with an exception; rows
                    // added before it stay in the table.
                    throw new Exception("Only array of objects is supported.");
                }

                // A column with no matching value keeps the new row's default value.
                var row = dataTable.NewRow();
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (values.TryGetValue(column.ColumnName, out var value))
                    {
                        row[column] = ToColumnValue(value, column.DataType);
                    }
                }

                dataTable.Rows.Add(row);
            }
        }

        private void AddValue(IDictionary<string, JToken> values, string name, JToken value)
        {
            switch (value)
            {
                case JObject nested:
                    // With a setting other than Split or JSON, the nested object adds no value.
                    switch (ObjectValueHandling)
                    {
                        case ObjectValueHandling.Split:
                            foreach (var property in nested.Properties())
                            {
                                // Split recurses, so deeper levels chain names:
                                // {"a":{"b":{"c":1}}} fills column a_b_c with the default
                                // delimiter.
                                AddValue(values, name + ColumnNameDelimiter + property.Name, property.Value);
                            }
                            break;
                        case ObjectValueHandling.JSON:
                            values[name] = new JValue(nested.ToString(Formatting.None));
                            break;
                    }
                    break;

                case JArray nestedArray:
                    switch (ArrayValueHandling)
                    {
                        case ArrayValueHandling.Split:
                            for (var i = 0; i < nestedArray.Count; i++)
                            {
                                // Elements are named by zero-based index, so "tags":["x","y"]
                                // gives tags_0 and tags_1. An empty array adds nothing.
                                AddValue(values, name + ColumnNameDelimiter + i.ToString(CultureInfo.InvariantCulture), nestedArray[i]);
                            }
                            break;
                        case ArrayValueHandling.DelimiterSeparated:
                            // Scalars join as invariant text and other elements as compact JSON,
                            // so [1,"x",{"k":2}] gives 1;x;{"k":2} with the default delimiter.
                            values[name] = new JValue(string.Join(ArrayValueHandlingDelimiter, nestedArray.Select(v => v is JValue jValue ? Convert.ToString(jValue.Value, CultureInfo.InvariantCulture) : v.ToString(Formatting.None))));
                            break;
                        case ArrayValueHandling.JSON:
                            values[name] = new JValue(nestedArray.ToString(Formatting.None));
                            break;
                    }
                    break;

                default:
                    values[name] = value;
                    break;
            }
        }

        private static object ToColumnValue(JToken value, Type dataType)
        {
            // JSON null or undefined becomes DBNull. Other tokens go through ToObject, which
            // throws when a token cannot be converted to the column type, such as "abc" into an
            // int column.
            if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.Undefined)
            {
                return DBNull.Value;
            }

            return value.ToObject(dataType);
        }
    }
}
