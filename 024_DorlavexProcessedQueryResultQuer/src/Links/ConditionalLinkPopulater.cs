/*
 * Fills in one result column's links for a single data row, gated on the query kind and the
 * financial statements licence flag. The constructor captures the query, settings lookup,
 * connection, metadata and table result once, so Populate can be called per column and row with
 * only the varying pieces. For a finance query without the licence, the column's links are cleared
 * first. The link building itself is handed to LinkPopulater, wrapped in
 * LicenceDependantActionRunner with the same query and licence.
 */
using System;
using System.Data;
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using static Dorlavex.Models.TableResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    internal class ConditionalLinkPopulater
    {
        public ConditionalLinkPopulater(QueryXml queryXml, Func<string, string> readableSettings, IWrappedDBConnection sqlConnection, DatabaseMetadata databaseMetadata, TableResult result, bool financialStatementsLicence)
        {
            QueryXml = queryXml;
            SettingsGetter = readableSettings;
            SqlConnection = sqlConnection;
            DatabaseMetadata = databaseMetadata;
            TableResult = result;
            Licence = financialStatementsLicence;
        }

        public DatabaseMetadata DatabaseMetadata { get; }
        public bool Licence { get; }
        public QueryXml QueryXml { get; }
        public Func<string, string> SettingsGetter { get; }
        public IWrappedDBConnection SqlConnection { get; }
        public TableResult TableResult { get; }

        public void Populate(Column column, Dimension metadataDimension, DataRow dataRow, Row row)
        {
            // Clearing runs before the runner call, so Links stays null afterwards unless the
            // wrapped LinkPopulater call sets it again.
            if (QueryXml.IsFinance() && !Licence)
            {
                column.Links = null;
            }

            new LicenceDependantActionRunner(QueryXml, Licence).Handle(() =>
            {
                new LinkPopulater(SettingsGetter, SqlConnection)
                    .Populate(QueryXml, column, DatabaseMetadata, TableResult, metadataDimension, dataRow, row);

            });
        }
    }
}
