/*
 * Rejects custom-mode queries when any column expression contains "@@" by throwing
 * NotAuthorisedException; queries in any other mode pass unchanged.
 */
using Shared.Exceptions;

using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;
using System.Linq;

namespace Dorlavex.Models.QueryExecution.Validation
{
    public class CustomColumnExpressionValidation : IValidation
    {
        public void ApplyTo(QueryXml queryXml)
        {
            // The comparison is exact and case-sensitive, so a mode of "custom" skips this check.
            if(queryXml.View.Mode != "Custom")
            {
                return; // Only applies to custom queries.
            }

            // A column with a null Expression counts as not containing the marker.
            if (queryXml.Columns.Any( c => c.Expression?.Contains("@@") ?? false))
            {
                throw new NotAuthorisedException(Language.QueryContainsForbiddenRequest);
            }
        }
    }
}
