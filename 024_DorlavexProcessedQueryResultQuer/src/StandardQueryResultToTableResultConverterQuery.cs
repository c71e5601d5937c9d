/*
 * Describes a conversion of a query result into a TableResult. It carries the result, its query
 * XML, database metadata, the table request and export options. It also holds two nested bundles:
 * services in ResourceDependencies and financial statement data in FinancialStatementDependencies.
 * The row-processing classes import these nested types with using static.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using Dorlavex.Query;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing.CountMeasures;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.Extensions;
using Shared.Logging;
using Shared.Sql.Connection;
using Shared.Threading;
using Dorlavex.FS.Models;
using StandardResultModels = Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing
{
    public class StandardQueryResultToTableResultConverterQuery : IQuery<TableResult>
    {
        public ICancellationToken CancellationToken { get; set; }
        public int? DashboardLinkID { get; set; }
        public string DashboardLinkName { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public bool PopulateRawValues { get; set; }
        public Dorlavex.Query.QueryResult QueryResult { get; set; }
        public QueryXml QueryXml { get; set; }
        public ResourceDependencies Resources { get; set; }
        public StandardResultModels.TableRequest TableRequest { get; set; }
        public bool IsExport { get; set; }
        /// <summary>
        /// Defaults to a new instance, so callers that set nothing still get non-null flags and
        /// custom sort order; Statement stays null unless set.
        /// </summary>
        public FinancialStatementDependencies FinancialStatementDependency { get; set; } = new FinancialStatementDependencies();

        public class FinancialStatementDependencies
        {
            public StatementWithDetails Statement { get; set; }
            /// <summary>
            /// Empty by default rather than null.
            /// </summary>
            public IEnumerable<CustomSortOrder> CustomSortOrder { get; set; } = new List<CustomSortOrder>();

            /// <summary>
            /// Built with all nine arguments false. DefaultRowProcessor reads Flags.IsFsLicense
            /// from this object, so Flags must not be null.
            /// </summary>
            public IQueryFlags Flags { get; set; } = new QueryFlags(false, false, false, false, false, false, false, false, false);
        }

        /// <summary>
        /// Services and the settings reader that are passed on to row processing, link generation
        /// and formatting.
        /// </summary>
        public class ResourceDependencies
        {
            public ILinkTemplateGenerator DashboardLinkTemplateGenerator { get; set; }

            public IWrappedDBConnection DBConnection { get; set; }

            public IPropertyColumnLinksGenerator PropertyColumnLinksGenerator { get; set; }

            public Func<string, string> SettingsReader { get; set; }

            public IValueFormatter ValueFormatter { get; set; }

            public IConditionalFormatter ConditionalFormatter { get; set; }
        }
    }
}
