/*
 * Rewrites the defined-period references in a query XML string so they point at the IDs of the
 * target database, and rejects queries that name a period the database does not have. The XML is
 * parsed, and every element at any depth that carries a DefinedPeriodID or DefinedPeriod attribute
 * is checked in turn. Elements set to use the default period are skipped. A known ID is replaced
 * from the map, and an unknown one is set to "0". When no usable ID was found, the name is checked
 * against the existing names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlavex.Master.Models.Solutions.Installation
{
    /// <summary>
    /// Keeps no state between calls to UpdateQueryXml, so one instance can process many query
    /// strings for the same database.
    /// </summary>
    internal class DefinedPeriodUpdater
    {
        private const string DATAPOINT_USE_DEFAULT_PERIOD_ATTRIBUTE_NAME = "DefaultPeriod";
        private const string DEFINED_PERIOD_ATTRIBUTE_NAME = "DefinedPeriod";
        private const string DEFINED_PERIOD_ID_ATTRIBUTE_NAME = "DefinedPeriodID";
        /// <summary>
        /// Written over an ID that parses as an integer but has no entry in the map, so the element
        /// is left with no period selected.
        /// </summary>
        private const string INVALID_DEFINED_PERIOD_ID = "0";
        private const string VIEWXML_USE_DEFAULT_PERIOD_ATTRIBUTE_NAME = "UseDefault";

        /// <summary>
        /// All three arguments are required, and a null throws ArgumentNullException. Map keys are
        /// the IDs as they appear in the incoming XML, and values are the IDs to write back.
        /// </summary>
        public DefinedPeriodUpdater(IDictionary<int, int> definedPeriodIDsMap, IEnumerable<string> existingDefinedPeriodNames, string databaseName)
        {
            DefinedPeriodIDsMap = definedPeriodIDsMap ?? throw new ArgumentNullException(nameof(definedPeriodIDsMap));
            ExistingDefinedPeriodNames = existingDefinedPeriodNames ?? throw new ArgumentNullException(nameof(existingDefinedPeriodNames));
            DatabaseName = databaseName ?? throw new ArgumentNullException(nameof(databaseName));
        }

        private string DatabaseName { get; }
        private IDictionary<int, int> DefinedPeriodIDsMap { get; }
        private IEnumerable<string> ExistingDefinedPeriodNames { get; }

        /// <summary>
        /// Returns null for null or whitespace input, and XDocument.Parse throws on malformed XML.
        /// For example, with map {5→42}: DefinedPeriodID="5" becomes "42". DefinedPeriodID="7"
        /// becomes "0" and then goes through the name check.
        /// </summary>
        public string UpdateQueryXml(string queryXml)
        {
            if (string.IsNullOrWhiteSpace(queryXml))
                return null;

            // parse
            var queryDoc = XDocument.Parse(queryXml);

            foreach (var element in GetElementsWithDefinedPeriod(queryDoc))
            {
                // check "UseDefault" / "DefaultPeriod" = False - if not, nothing else needs doing
                if (GetUseDefaultValue(element))
                    continue;

                // check "DefinedPeriodID" / "DefinedPeriod"
                var definedPeriodIDAttribute = element.Attribute(DEFINED_PERIOD_ID_ATTRIBUTE_NAME);
                // A missing or non-numeric ID gives null, so a value like "abc" is left untouched
                // and only the name check applies.
                var definedPeriodID = GetDefinedPeriodIDValue(definedPeriodIDAttribute);
                if (definedPeriodID.HasValue)
                {
                    // found ID - make sure ID is mapped
                    if (DefinedPeriodIDsMap.ContainsKey(definedPeriodID.Value))
                    {
                        // good, update the ID to the matching mapped value
                        definedPeriodIDAttribute.Value = DefinedPeriodIDsMap[definedPeriodID.Value].ToString();
                        // A mapped ID is enough, so the name check is skipped.
                        continue;
                    }

                    // bad - treating as not found. set NO period - not possible to know the user's intent. not immediately breaking but will get failure at query time.
                    definedPeriodIDAttribute.Value = INVALID_DEFINED_PERIOD_ID;
                }

                // ID is not available or mapped - check Name

                var definedPeriodName = element.Attribute(DEFINED_PERIOD_ATTRIBUTE_NAME)?.Value;
                // Reached when the ID is absent, non-numeric or unmapped. For example,
                // DefinedPeriod="Q1" with "Q1" missing from the existing names aborts the whole
                // query with an exception. An element with no name attribute passes silently.
                if (definedPeriodName != null && !ExistingDefinedPeriodNames.Contains(definedPeriodName))
                {
                    throw new Exception($"Query for database '{DatabaseName}' references defined period '{definedPeriodName}' which does not exist.");
                }
            };

            // Serialises the edited document again, which need not match the input's formatting;
            // XDocument.ToString leaves out any XML declaration.
            return queryDoc.ToString();
        }

        private static int? GetDefinedPeriodIDValue(XAttribute attribute)
        {
            // "12" gives 12, while a missing attribute, "" or "x" gives null.
            return attribute != null && int.TryParse(attribute.Value, out var value) ? value : default(int?);
        }

        private static IEnumerable<XElement> GetElementsWithDefinedPeriod(XDocument doc)
        {
            // Descendants on the document includes the root element, so a period on the root is
            // also handled.
            return doc
                .Descendants()
                .Where(x =>
                        x.Attribute(DEFINED_PERIOD_ID_ATTRIBUTE_NAME) != null ||
                        x.Attribute(DEFINED_PERIOD_ATTRIBUTE_NAME) != null);
        }

        private static bool GetHasMomentStartOrMomentEnd(XElement element)
        {
            var result = element
                .Descendants()
                .FirstOrDefault(e => e.Name == "MomentStart" || e.Name == "MomentEnd");
            return result != null;
        }

        private static bool GetUseDefaultValue(XElement element)
        {
            // note for custom queries the attribute comes from the "UseDefault" key, for writeback view the attribute comes from "DefaultPeriod"
            var attribute = element.Attribute(VIEWXML_USE_DEFAULT_PERIOD_ATTRIBUTE_NAME) ?? element.Attribute(DATAPOINT_USE_DEFAULT_PERIOD_ATTRIBUTE_NAME);
            // UseDefault takes precedence when both attributes exist. A UseDefault value that is
            // not a boolean, such as "yes", yields false without consulting DefaultPeriod. Only a
            // value that parses to true (either case) skips the element.
            return attribute != null && bool.TryParse(attribute.Value, out var value) && value;
        }
    }
}
