/*
 * Builds the information list for finance queries. It takes the general generator's points,
 * appends the financial levels and the optional columns the view turns on, and then puts the
 * financial statement name in the slot of the MODE point. Both constructors only store the query
 * and build the matching general generator, so Generate can run as soon as either returns.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Exports.Information;
using Dorlavex.Master;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.QueryExporters
{
    public class FinanceQueryInformationGenerator : IQueryInformationGenerator
    {
        private readonly QueryXml queryXml;
        /// <summary>
        /// Supplies the base points; the finance entries are added to the list it returns.
        /// </summary>
        private QueryInformationGenerator baseQueryInformationGenerator;

        public FinanceQueryInformationGenerator(QueryXml queryXml, DatabaseMetadata databaseMetadata, Dorlavex.Master.Models.Database database, Dorlavex.Master.Models.User user, string periodText)
        {
            this.queryXml = queryXml;
            this.baseQueryInformationGenerator = new QueryInformationGenerator(queryXml, databaseMetadata, database, user, periodText);
        }

        public FinanceQueryInformationGenerator(QueryXml queryXml, DatabaseMetadata databaseMetadata, int databaseId, MasterContext masterContext)
        {
            this.queryXml = queryXml;
            this.baseQueryInformationGenerator = new QueryInformationGenerator(queryXml, databaseMetadata, databaseId, masterContext);
        }

        public List<QueryInformationPoint> Generate()
        {
            var queryInformation = baseQueryInformationGenerator.Generate();

            // Level names keep the order of View.Levels.
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "FINANCIAL_LEVELS",
                Title = Language.Levels,
                Values = this.queryXml.View.Levels.Select(l => l.Name).ToList()
            });

            // Names are added in this fixed order for whichever flags are set; when none is set an
            // empty list is still added as the FINANCIAL_COLUMNS point.
            var queryInformationColumns = new List<string>();
            if (this.queryXml.View.IncludePrevious)
            {
                queryInformationColumns.Add(Language.Previous);
            }
            if (this.queryXml.View.IncludeStream)
            {
                queryInformationColumns.Add(Language.Stream);
            }
            if (this.queryXml.View.IncludeVariance)
            {
                queryInformationColumns.Add(Language.Variance);
            }
            if (this.queryXml.View.IncludeLastPeriod)
            {
                queryInformationColumns.Add(Language.LastPeriod);
            }
            if (this.queryXml.View.IncludePercentageContribution)
            {
                queryInformationColumns.Add(Language.PercentageContribution);
            }
            if (this.queryXml.View.IncludePercentageRevenue)
            {
                queryInformationColumns.Add(Language.PercentageRevenue);
            }

            if (this.queryXml.View.IncludePeriods)
            {
                queryInformationColumns.Add(Language.IncludePeriods);
            }
            
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "FINANCIAL_COLUMNS",
                Title = Language.Columns,
                Values = queryInformationColumns
            });

            // Must run after the base list is built, because it needs the MODE point the base
            // generator adds.
            this.ReplaceModeWithStatementName(queryInformation);

            return queryInformation;
        }

        private void ReplaceModeWithStatementName(List<QueryInformationPoint> queryInformation)
        {
            // The statement point takes MODE's index, so every other point keeps its position;
            // with MODE at index 4, STATEMENT ends up at index 4. FindIndex gives -1 when MODE is
            // absent, and RemoveAt would then throw ArgumentOutOfRangeException.
            var indexToRemoveAndInsert = queryInformation.FindIndex(qi => qi.ID == "MODE");
            queryInformation.RemoveAt(indexToRemoveAndInsert);
            queryInformation.Insert(indexToRemoveAndInsert,
                new QueryInformationPoint
                {
                    ID = "STATEMENT",
                    Title = Language.FinancialStatementName,
                    Values = new List<string> { this.queryXml.View.FinancialStatement.StatementName }
                });
        }
    }
}
