/*
 * Walks a SQL element tree and records a reason for each configuration function it meets. Callers
 * use these reasons to reject expressions that contain one.
 */
using Dorlavex.FluentSql;
using Dorlavex.FluentSql.Analysis;
using Dorlavex.FluentSql.Function;
using System.Collections.Generic;

namespace Dorlavex.Master.Databases.Design
{
    public class TransformColumnUnwantedExpressionAnalyser : Analyser
    {
        /// <summary>
        /// Reasons build up across Visit calls on the same instance, so use a new analyser for each
        /// expression.
        /// </summary>
        private readonly List<string> _unwantedExpressionReasons = new List<string>();


        public IEnumerable<string> UnwantedExpressionReasons
        {
            get
            {
                foreach (var unwantedExpressionReason in _unwantedExpressionReasons)
                {
                    yield return unwantedExpressionReason;
                }
            }
        }

        public override void Visit(ISQLElement sqlElement)
        {
            // Configuration functions are recorded and not handed on to base.Visit. All other
            // elements go to the base walk.
            if (sqlElement is ConfigurationFunction)
            {
                _unwantedExpressionReasons.Add($"The configuration function '{sqlElement.SQL}' is not allowed in transform columns.");
                return;
            }

            base.Visit(sqlElement);
        }
    }
}
