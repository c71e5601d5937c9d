using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Shared.Extensions;
using Shared.Logging.Logger;
using Dorlavex.Sync.Client.ColumnInfoDetection;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Data Item for a table or package in a SQL Server database.
    /// </summary>
    /// <remarks>
    /// Used for preview and extraction as the table is part of the configuration.
    /// </remarks>
    public class DorlavexDBTableDataItem : TabularDataItem
    {
        /// <summary>
        /// Name of the source table in the analytics database.
        /// </summary>
        public string DataObjectName { get; set; }
        public string ConnectionString { get; set; }
        /// <summary>
        /// 0 means the item is a dimension table, named by the id at the end of Name; any other
        /// value selects a stream by this id.
        /// </summary>
        public int StreamID { get; set; }

        /// <summary>
        /// Format of the data item for display in the UI
        /// </summary>
        public override string Title
        {
            get
            {
                return DataObjectName;
            }
        }

        public override ClientMetadataDto GetClientMetadata(IParametersProvider parametersProvider)
        {
            return new ClientMetadataDto()
            {
                Type = ItemDtoConstants.DorlavexDatabaseTable
            };
        }

        public override string GetOutputName(IParametersProvider parametersProvider)
        {
            // Invalid file-name characters and single quotes are removed, so the result can be
            // used as an output name.
            return (StreamID == 0
                       ? GetDimensionName()
                       : GetStreamName()).WithoutInvalidFileNameChars().Replace("'", "");
        }

        // Dorlavex DB items can no longer be previewed or synced (see ItemSyncer); they remain only so
        // that older .sync files still load.
        public override List<string> GetColumnDefaultTypes(ILogger logger, IParametersProvider parametersProvider) => throw NoLongerSupported();

        public override List<List<string>> GetFirstRows(int numRows, ILogger logger, IParametersProvider parametersProvider) => throw NoLongerSupported();

        public override List<string> GetHeaderRow(ILogger logger, IParametersProvider parametersProvider) => throw NoLongerSupported();

        private static NotSupportedException NoLongerSupported() => new NotSupportedException("Dorlavex DB items are no longer supported.");

        public bool ShouldSerializeStreamID()
        {
            return StreamID != 0;
        }

        /// <summary>
        /// Get the name of the dimension level from the connection string and id in the name of the table
        /// </summary>
        /// <returns></returns>
        private string GetDimensionName()
        {
            // Takes the text after the last underscore in Name as the id. For example, "Dim_42"
            // gives 42. long.Parse throws if that text is not numeric, and because the value is
            // parsed it can only be a number when it goes into the query.
            var dimensionId = Name.Substring(Name.LastIndexOf("_") + 1);
            var dimensionNameQuery = "SELECT Name FROM Branch WHERE ID = " + long.Parse(dimensionId);
            using (var sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                return sqlConnection.String(dimensionNameQuery);
            }
        }

        /// <summary>
        /// Get the names of the data packages from the connection string and id in the name of the table
        /// </summary>
        /// <returns></returns>
        private string GetStreamName()
        {
            // StreamID is an int, so it can only be a number when it is placed in the query.
            var streamNameQuery = $"SELECT Name FROM Streams WHERE ID = {StreamID}";
            using (var sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                return sqlConnection.String(streamNameQuery);
            }
        }
    }
}
