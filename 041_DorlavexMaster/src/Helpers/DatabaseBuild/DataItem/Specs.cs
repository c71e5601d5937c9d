/*
 * Base for column conversion specs. It holds the SQL source expression, whether that expression
 * came from a transformed column, and the target column alias. Subclasses supply the target data
 * type and the conversion SQL fragment.
 */
using System;
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public abstract class Specs : ISpecs
    {
        /// <summary>
        /// For a plain column, the source expression is the identifier's string form and the alias
        /// is the identifier itself.
        /// </summary>
        protected Specs(Identifier sourceColumnName)
        {
            if (sourceColumnName is null) throw new ArgumentNullException(nameof(sourceColumnName));
            SourceExpression = sourceColumnName.ToString();
            TargetAlias = sourceColumnName;
        }

        /// <summary>
        /// For a transformed column, its expression is used as given and its column name becomes
        /// the alias.
        /// </summary>
        protected Specs(TransformedColumn sourceTransformedColumn)
        {
            if (sourceTransformedColumn == null) throw new ArgumentNullException(nameof(sourceTransformedColumn));
            SourceExpression = sourceTransformedColumn.expression;
            SourceIsTransformedColumn = true;
            TargetAlias = sourceTransformedColumn.ColumnName;
        }

        public abstract string TargetDataType { get; }
        public string SourceExpression { get; }
        public bool SourceIsTransformedColumn { get; }
        public Identifier TargetAlias { get; }

        public abstract string GenerateConversionFragment();
    }
}
