/*
 * Carries everything one database build needs: connection factories, database names, licence
 * flags, project, organisation, logging, cancellation and the statements gathered along the way.
 * The type is internal, and several members are internal too, so it is filled and read only inside
 * this assembly. IsFinanceDatabase forwards to the contained Database, so the order of setting
 * them matters.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models.Project;
using Shared.GuidProvider;
using Dorlavex.Sync;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading;
using Shared.Models;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.BFP.BudgetCatchUp;
using Shared.CQS;
using Dorlavex.Sync.Server.Item;
using Dorlavex.FS.Models;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Connections;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts.Item;
using Shared.Logging;

namespace Dorlavex.Master.Models
{
    internal class DatabaseBuildRequest
    {
        public IAnyDbConnectionFactory AnyDbConnectionFactory { get; set; }
        public string BuildDatabaseName { get; set; }
        /// <summary>
        /// Only code in this assembly can set the build start time.
        /// </summary>
        public DateTimeOffset BuildInitiationTimeInSuperUserTz { get; internal set; }
        public TriggerBuildFlagsEnum BuildReasons { get; set; }
        /// <summary>
        /// Starts with an empty Database so IsFinanceDatabase works before any database is set.
        /// </summary>
        public Database Database { get; set; } = new Database();
        public DatabaseBuildRequestType BuildRequestType { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        public DatabaseFeatures DatabaseFeatures { get; set; }
        public bool FinancialStatementsLicence { get; set; }
        public IGuidProvider GuidProvider { get; set; }
        public bool IsBFLicenced { get; set; }
        /// <summary>
        /// Reads and writes Database.IsFinance directly; setting this before replacing Database
        /// loses the value, so assign Database first.
        /// </summary>
        public bool IsFinanceDatabase { get => Database.IsFinance; set => Database.IsFinance = value; }
        public string LiveDatabaseName { get; set; }
        public ILogBuildContext LogBuildContext { get; set; }
        public bool LogDataConversionWarnings { get; set; }
        public IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; set; }
        public IOrganisation Organisation { get; set; }
        public IPhysicalDatabaseSettings PhysicalDatabaseSettings { get; set; }
        public Project.Project Project { get; set; }
        public string QuerySqlUserUsername { get; set; }
        public int SqlCommandTimeout { get; set; }
        public IInternalItemContext SyncItemContext { get; set; }
        public IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; set; }
        public bool UseAbSwap { get; set; }
        public int VersionID { get; set; }
        /// <summary>
        /// Starts as an empty list so statements can be added without a null check.
        /// </summary>
        public List<Statement> Statements { get; set; } = new List<Statement>();

        /// <summary>
        /// The budget catch-up handler, item repository and retained earnings are visible only
        /// inside this assembly.
        /// </summary>
        internal ICommandHandler<BudgetCatchUpCommand> BudgetCatchUpHandler { get; set; }
        internal IItemRepository ItemRepository { get; set; }
        /// <summary>
        /// Wrapped in Maybe so a build with no retained earnings is told apart from one that has
        /// them.
        /// </summary>
        internal Maybe<IRetainedEarnings> RetainedEarnings { get; set; }
    }
}
