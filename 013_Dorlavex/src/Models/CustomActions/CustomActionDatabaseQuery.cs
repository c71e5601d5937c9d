/*
 * Runs a query definition against one database on demand and exposes its main result table. It
 * also exposes start and end moments, which the query derives from the current user, the database,
 * its cached metadata and a fixed timestamp. Run caches the result in QueryResult, so repeated
 * reads of DataToIntegrate execute the query once. RequireAsProperties adds properties to the
 * query's dimension and clears that cache, so the next read executes again. Every execution is
 * preceded by validation that can throw NotValidException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.Cache;
using Dorlavex.Database.Metadata;
using Dorlavex.Extensions;
using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using MasterContext = Dorlavex.Master.MasterContext;
using Parameter = Dorlavex.Master.Models.Parameter;

namespace Dorlavex.Models.CustomActions
{
    public class CustomActionDatabaseQuery : IQueryDataProvider
    {
        /// <summary>
        /// The cache is used only here, to fetch the database's metadata once, keyed by database
        /// name.
        /// </summary>
        public CustomActionDatabaseQuery(MasterContext masterContext, Master.DorlavexMaster dorlavexMaster,
            Cache.Cache cache, Master.Database database, QueryXml queryXml, DateTime timestamp)
        {
            this.MasterContext = masterContext ?? throw new ArgumentNullException(nameof(masterContext));
            this.DorlavexMaster = dorlavexMaster ?? throw new ArgumentNullException(nameof(dorlavexMaster));
            this.Database = database ?? throw new ArgumentNullException(nameof(database));
            this.QueryXml = queryXml ?? throw new ArgumentNullException(nameof(queryXml));
            this.Timestamp = timestamp;
            // A default timestamp is replaced by the current UTC time once, so every later start
            // and end calculation uses that same moment.
            if (this.Timestamp == default(DateTime))
            {
                this.Timestamp = DateTime.UtcNow;
            }
            this.DatabaseMetadata = cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
        }

        public QueryXml QueryXml { get; private set; }

        public int DatabaseID => this.Database.ID;

        /// <summary>
        /// Both moments are recomputed from the query on every access rather than cached.
        /// </summary>
        public DateTime DataEndMoment => this.QueryXml.End(DorlavexMaster.User, this.Database, this.DatabaseMetadata, Timestamp);

        public DateTime DataStartMoment => this.QueryXml.Start(DorlavexMaster.User, this.Database, this.DatabaseMetadata, Timestamp);

        public DataTable DataToIntegrate
        {
            get
            {
                Run();
                return QueryResult.Main;
            }
        }

        private Master.Database Database { get; set; }
        private MasterContext MasterContext { get; set; }
        private DatabaseMetadata DatabaseMetadata { get; set; }
        private Master.DorlavexMaster DorlavexMaster { get; set; }
        private QueryResult QueryResult { get; set; }
        private DateTime Timestamp { get; set; }
        /// <summary>
        /// Mutates an existing query (the one in DataToIntegrate) to ensure the defined property is included.
        /// </summary>
        public void RequireAsProperties(IEnumerable<Parameter> definedParameters, IDictionary<string, string> parameterValues)
        {
            var dimension = QueryXml.View.Dimension;
            // Only parameters typed "Property" or "Property Lookup" change the query; any other
            // type is ignored. A lookup takes the property name from parameterValues by the
            // parameter's name, and a missing key makes the indexer throw.
            foreach (var p in definedParameters)
            {
                if (p.Type == "Property")
                {
                    QueryXml.AddProperty(dimension, p.Value);
                }
                else if (p.Type == "Property Lookup")
                {
                    QueryXml.AddProperty(dimension, parameterValues[p.Name]);
                }
            }

            // Clear the cached query result, so that it runs the query fresh next time it's called
            QueryResult = null;
        }

        public void Run()
        {
            // A cached result returns immediately; it is cleared only by RequireAsProperties.
            if (QueryResult != null) return;
            ValidateQuery();

            var request = new DatabaseQuery(MasterContext.Query.QueryService, QueryXml, Database.ID, DatabaseMetadata);
            request.Process(DorlavexMaster.Timeout);
            QueryResult = request.Result;
        }

        private void ValidateQuery()
        {
            // Company and transaction queries are rejected, and so is any query whose view
            // dimension lacks a Code property.
            if (QueryXml.IsCompany() || QueryXml.IsTransaction())
            {
                throw new NotValidException();
            }

            if (!QueryXml.HasProperty(QueryXml.View.Dimension, "Code"))
            {
                throw new NotValidException();
            }
        }
    }
}
