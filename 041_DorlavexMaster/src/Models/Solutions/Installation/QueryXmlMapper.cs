using Dorlavex.QueryModels;
using Shared.Extensions;
using DatabaseMapping = Dorlavex.QueryModels.Mapping.DatabaseMapping;

namespace Dorlavex.Master.Models.Solutions.Installation
{
    /// <summary>
    /// Converts the query xml that is saved against a widget so the
    /// dimensions, measures, streams, properties within the query point to
    /// the correct row in the database (i.e. transposes them).
    /// </summary>
    internal class QueryXmlMapper
    {
        private readonly DatabaseMapping _mapping;

        public QueryXmlMapper(DatabaseMapping mapping)
        {
            _mapping = mapping;
        }

        public string Apply(string queryXmlString)
        {
            // Returns null rather than the input when there is no query text or no mapping, so
            // callers overwrite the stored query with null in either case.
            if (queryXmlString.IsNullOrWhiteSpace() || _mapping == null)
                return null;

            var queryXml = QueryXml.FromXml(queryXmlString);

            // Mutates the parsed query in place; the string is only regenerated afterwards, so the
            // returned text may differ in formatting from the input.
            _mapping.ApplyTo(queryXml);

            return queryXml.ToString();
        }
    }
}
