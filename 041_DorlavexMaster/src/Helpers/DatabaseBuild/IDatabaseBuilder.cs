using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using JetBrains.Annotations;
using Dorlavex.FS.Models;
using Dorlavex.Master.BFP.BudgetCatchUp;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    /// <summary>
    /// Build-time state shared by the build steps. BuildID either comes from the BuildDatabase call
    /// or is generated randomly, and it tags the results. The build, sync and master connections
    /// are handed out unopened and get opened during the build, the master one only when needed.
    /// VersionID is the build id, not the project version. The build uses one database name and is
    /// then moved under LiveDatabaseName.
    /// </summary>
    internal interface IDatabaseBuilder : IDatabaseBuilderBase
    {
        /// <summary>Represents the unique ID of this build execution.</summary>
        /// <remarks>
        /// This is either randomly created or provided when calling the BuildDatabase method and is used to uniquely
        /// identify the results returned.
        /// </remarks>
        Guid BuildID { get; }

        /// <summary>Gets the Build database connection reference that will get opened..</summary>
        IWrappedSqlConnection BuildDbConnection { get; }

        /// <summary>Gets the Sync database connection reference that will get opened.</summary>
        IWrappedSqlConnection SyncDbConnection { get; }

        /// <summary>Gets the Master database connection reference that will get opened if required.</summary>
        IWrappedSqlConnection MasterDbConnection { get; }

        /// <summary>Gets the timeout used when executing database commands.</summary>
        TimeSpan SqlCommandTimeoutTimeSpan { get; }

        /// <summary>Gets the database name we're building.</summary>
        string BuildDatabaseName { get; }

        /// <summary>Gets the database name to use when moving the build into a "Live" state.</summary>
        string LiveDatabaseName { get; }

        /// <summary>Gets the username of the query SQL user.</summary>
        string QuerySqlUserUsername { get; }

        /// <summary>Gets the quoted database name.</summary>
        string QuotedBuildDatabaseName { get; }

        /// <summary>Gets the Database Features object.</summary>
        DatabaseFeatures DatabaseFeatures { get; }

        /// <summary>Gets the Physical database settings.</summary>
        Helpers.DatabaseBuild.PhysicalDatabase.IPhysicalDatabaseSettings PhysicalDatabaseSettings { get; }

        /// <summary>Gets the Database Build ID.</summary>
        int VersionID { get; }

        /// <summary>Gets the time of when the build was initiated.</summary>
        DateTimeOffset BuildInitiationTimeInSuperUserTz { get; }

        /// <summary>
        /// Steps can poll cancellation here or pass the token on to calls that accept it.
        /// </summary>
        bool IsCancellationRequested();
        System.Threading.CancellationToken GetCancellationToken();

        /// <summary>
        ///     Gets the BudgetCatchUp command handler registered in the MasterDatabaseBuildBFExtension to avoid coupling.
        /// </summary>
        ICommandHandler<BudgetCatchUpCommand> BudgetCatchUpHandler { get; }

        Project Project { get; }

        int DatabaseID { get; }

        IInternalItemContext SyncItemContext { get; }

        DataItem.IDataItemViewStrategyFactory DataItemViewStrategyFactory { get; }

        bool FinancialStatementsLicence { get; }

        bool IsBFLicenced { get; }

        bool IsFinanceDatabase { get; }

        /// <summary>
        /// Marked non-null with non-null items, so callers may enumerate it without checks.
        /// </summary>
        [NotNull][ItemNotNull] List<Statement> Statements { get; }

        /// <summary>
        /// This is the only settable property, and it is written during the build.
        /// </summary>
        string DatabaseType { get; set; }

        string DatabaseTitle { get; }

        IRealTimeItemsManager RealTimeItemsManager { get; }

        Maybe<IRetainedEarnings> RetainedEarnings { get; }

        /// <summary>
        /// Reports whether the finance load optimisation applies to this build.
        /// </summary>
        bool RequiresFinancialDatabaseLoadOptimisation();
    }
}
