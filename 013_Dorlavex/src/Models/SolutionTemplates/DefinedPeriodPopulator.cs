/*
 * Rewrites a stored query's XML so its defined-period references carry names. The string is parsed
 * into a QueryXml, filled in using the ID-to-name lookup given at construction, and serialised
 * back.
 */
using System;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.SolutionTemplates
{
    public class DefinedPeriodPopulator
    {
        public DefinedPeriodPopulator(Func<int, string> getDefinedPeriodNameByID)
        {
            // The lookup is required, so a null delegate fails here rather than later when a query
            // is populated.
            GetDefinedPeriodNameByID = getDefinedPeriodNameByID ?? throw new ArgumentNullException(nameof(getDefinedPeriodNameByID)); 
        }

        private Func<int, string> GetDefinedPeriodNameByID { get; }

        public string ModifyQueryXmlString(string queryXmlString)
        {
            var queryXml = QueryXml.FromXml(queryXmlString);
            Populate(queryXml);
            return queryXml.ToString();
        }

        public void Populate(QueryXml query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            query.PopulateDefinedPeriodNames(GetDefinedPeriodNameByID);
        }
    }
}
