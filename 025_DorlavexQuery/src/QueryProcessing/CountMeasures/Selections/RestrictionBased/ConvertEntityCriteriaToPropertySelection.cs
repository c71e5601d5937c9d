/*
 * Converts one restriction entity criterion into a PropertySelection. It parses the negation flag
 * and splits the semicolon-separated filter into separate values.
 */
using System.Linq;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased
{
    internal class ConvertEntityCriteriaToPropertySelection : IQueryHandler<ConvertEntityCriteriaToPropertySelectionQuery, PropertySelection>
    {
        public PropertySelection Handle(ConvertEntityCriteriaToPropertySelectionQuery query)
        {
            // bool.Parse accepts only true or false, in any case, and throws on anything else,
            // including null.
            var result = new PropertySelection()
            {
                IsNot = bool.Parse(query.EntityCriteria.NotFilter),
                PropertyName = query.EntityCriteria.Property,
            };

            /* This allows us to handle both where/blank selects in a non-type specific way */
            string[] filters = query.EntityCriteria.Filter.Split(';');
            // Example: the filter ";;" splits into three blanks and returns with no values. An
            // empty filter "" gives a length of 1, so it skips this check and adds one empty
            // string.
            if (filters.Length > 1)
            {
                if (filters.All(string.IsNullOrWhiteSpace))
                {
                    return result;
                }
            }

            result.Selections.AddMany(filters);

            return result;
        }
    }
}
