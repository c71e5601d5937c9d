/*
 * Extension helpers over project measures, metadata data types and arbitrary object lists. One
 * filters a project's measures, one maps a metadata data type to a SQL column type, and one
 * produces a string that is not already used as a named property value anywhere in a list.
 */
using Dorlavex.Master.Models.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Database.Metadata.Property;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Shared.Extensions;

namespace Dorlavex.Master.Extensions
{
    public static class ProjectExtensions
    {
        public static IEnumerable<Measure> GetScalars(this Project project) => project.Measures.Where(m => !m.IsScalar);

        /// <summary>
        /// Text maps to nvarchar(255) and Paragraph to nvarchar(max); any type not listed falls back
        /// to nvarchar(4000).
        /// </summary>
        public static string SqlType(this DataType dataType)
        {
            switch(dataType)
            {
                case DataType.Text:
                    return "nvarchar(255)";
                case DataType.Number:
                    return "float";
                case DataType.Date:
                    return "date";
                case DataType.Boolean:
                    return "bit";
                case DataType.Paragraph:
                    return "nvarchar(max)";
                default:
                    return "nvarchar(4000)";
            }
        }

        /// <summary>
        /// Reads the named property from every item by reflection, then appends a space and a
        /// rising counter until the text is no longer among those values. For example, with values
        /// "Sales" and "Sales 1" and currentValue "Sales", the loop tries "Sales 1" and then
        /// returns "Sales 2". A missing property or a null value makes the reflection chain throw.
        /// </summary>
        public static string UniqueStringValue<T>(this IEnumerable<T> list, string propertyName, string currentValue, int counter = 0)
        {
            string result = currentValue;

            List<string> values = new List<string>();
            foreach (var item in list)
            {
                values.Add(item.GetType().GetProperty(propertyName).GetValue(item, null).ToString());
            }

            while (values.Contains(result))
            {
                counter++;
                // The suffix is built from the original currentValue each time, so candidates
                // never stack up as "Sales 1 2".
                result = $"{currentValue} {counter.ToString()}";
            }

            return result;
        }
    }
}
