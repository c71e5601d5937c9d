/*
 * Builds and owns the objects used to work with one rebates database. The constructor stores the
 * connection string and master context, then creates a single SqlConnection and an entities
 * context on the same connection string with the master user. From these it builds every
 * sub-context, helper and query or command handler: sub-contexts receive this instance, helpers
 * receive the shared connection, and handlers receive entity sets of the shared entities. Dispose
 * closes the connection and disposes the entities. Static members create or update the database
 * from an embedded script and list the columns not to tally.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Dorlavex.Master;
using Dorlavex.Rebates.Contexts;
using Dorlavex.Rebates.Entities;
using Shared.CQS;
using Shared.Extensions;
using Dorlavex.Rebates.Handlers.DeleteUnpostedTransactionsForProject;
using Dorlavex.Rebates.Handlers.GetCalculationFromSchedule;
using Dorlavex.Rebates.Handlers.GetUnpostedResultsForProject;
using Dorlavex.Rebates.Handlers.GetPostedResultsForProject;
using Dorlavex.Rebates.Handlers.GetUnpostedResultsForRule;
using Dorlavex.Rebates.Handlers.GetPostedResultsForRule;
using System;
using System.Data.Entity.Core.EntityClient;
using Dorlavex.Rebates.Handlers;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.Logging;

namespace Dorlavex.Rebates;

public class RebatesContext:IDisposable
{
    private static readonly NLog.Logger s_logger = NLog.LogManager.GetCurrentClassLogger();

    #region Constructors

    /// <summary>
    /// masterContext must not be null: Initialise reads Master.User, so a null context throws
    /// NullReferenceException before construction completes.
    /// </summary>
    public RebatesContext(string rebatesConnectionString, MasterContext masterContext)
    {
        RebatesConnectionString = rebatesConnectionString;
        Master = masterContext;
        
        Initialise();
    }

    #endregion

    #region Properties

    public Entities.RebatesEntities Entities { get; private set; }

    public AttachmentContext Attachments { get; private set; }

    public BracketContext Bracket { get; private set; }

    public CalculationContext Calculation { get; private set; }

    public IQueryHandler<GetCalculationFromScheduleQuery, Calculation> GetCalculationFromSchedule
    { get; private set; }

    public CalculationHelper CalculationHelper { get; private set; }

    public CubeHelper Cube { get; private set; }

    public ExclusionContext Exclusion { get; private set; }

    public GroupContext Group { get; private set; }

    public InclusionContext Inclusion { get; private set; }

    public MappingHelper MappingHelper { get; private set; }

    public PostedTransactionContext PostedTransactions { get; private set; }

    public ProjectContext Project { get; private set; }

    public ICommandHandler<int> DeleteUnpostedTransactionsForProject { get; private set; }

    public RebateContext Rebate { get; private set; }

    public IQueryHandler<GetUnpostedResultsForProjectQuery, IEnumerable<UnpostedResultSummaryForRule>>
        GetUnpostedResultSummaryForProject { get; private set; }

    public IQueryHandler<GetPostedResultsForProjectQuery, IEnumerable<PostedResultSummaryForRule>> 
        GetPostedResultSummaryForProject { get; private set; }

    public IQueryHandler<GetUnpostedResultsForRuleQuery, IEnumerable<UnpostedResultSummaryForBracket>>
        GetUnpostedResultSummaryForRule { get; private set; }

    public IQueryHandler<GetPostedResultsForRuleQuery, IEnumerable<PostedResultSummaryForBracket>>
        GetPostedResultSummaryForRule { get; private set; }

    /// <summary>
    /// Gets the handler that returns the scheduled projects.
    /// </summary>
    /// <returns>The scheduled project setups</returns>
    public IQueryHandler<GetScheduledProjectsQuery, IEnumerable<Entities.RBTSetup>> GetScheduledProjects { get; set; }

    public RebatesHelper RebatesHelper { get; private set; }

    public ScheduleContext Schedule { get; private set; }

    public SeasonalCalendarContext SeasonalCalendar { get; private set; }

    /// <summary>
    /// This property is publicly settable, so a caller can replace the helper built in Initialise.
    /// </summary>
    public TransactionHelper TransactionHelper { get; set; }

    public TransactionExporter TransactionExporter { get; private set; }

    public UnpostedTransactionContext UnpostedTransactions { get; private set; }

    /// <summary>
    /// The same connection object is handed to CalculationHelper, RebatesHelper and
    /// ResultsTableManager, and Dispose closes it.
    /// </summary>
    internal SqlConnection RebatesConnection { get; set; }

    internal string RebatesConnectionString { get; private set; }

    internal MasterContext Master { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Closes the rebates connection and disposes the entities.
    /// </summary>
    public void Dispose()
    {
        // Closing and disposing are guarded together; a failure is logged and swallowed, so the
        // entities below are still disposed.
        if (RebatesConnection != null)
        {
            try
            {
                RebatesConnection.Close();
                RebatesConnection.Dispose();
            }
            catch (Exception e)
            {
                s_logger.Error(e, "Error disposing Rebates SQL connection");
            }
        }

        Entities?.Dispose();
    }

    /// <summary>
    /// Creates or updates the rebates database by running the database script against it.
    /// </summary>
    /// <param name="sqlConnectionString"> User defined SQL database connection string.</param>
    /// <param name="rebatesDatabaseName"> The name of the database to create/update.</param>
    /// <param name="masterDatabaseName">Source database name used for synonyms</param>
    public static void CreateOrUpdateRebatesDatabase(string sqlConnectionString, string rebatesDatabaseName, string masterDatabaseName)
    {
        // The connection is disposed when the method returns, including when the script throws.
        using var connection = new SqlConnection(sqlConnectionString);
        connection.Open();

        // Every occurrence of DorlavexRebates in the embedded script is replaced first, then every
        // occurrence of DorlavexMaster, so one script can target any pair of databases; for
        // example, rebatesDatabaseName Rebates2 turns DorlavexRebates into Rebates2 wherever it
        // appears.
        var sqlQuery = Dorlavex.Rebates.Data.Sql.DorlavexRebates.Replace("DorlavexRebates", rebatesDatabaseName).Replace("DorlavexMaster", masterDatabaseName);
        connection.Script(sqlQuery);
    }

    /// <summary>
    /// Gets the column names that should not be tallied from the query results.
    /// </summary>
    /// <returns>List of column names</returns>
    public static List<string> GetColumnsToNotTally()
    {
       // A new list is built on each call, so a caller may change it without affecting other
       // callers.
       return new List<string> { "Bracket Split Percentage", "Transaction ID", "Percentage"};
    }
        
    /// <summary>
    /// Initialises this instance.
    /// </summary>
    private void Initialise()
    {
        // Make sure that the entities use the supplied connection string
        var entConnectionStringBuilder = new EntityConnectionStringBuilder("metadata=res://*/Entities.RebatesEntities.csdl|res://*/Entities.RebatesEntities.ssdl|res://*/Entities.RebatesEntities.msl;provider=System.Data.SqlClient")
        {
            ProviderConnectionString = RebatesConnectionString
        };

        // The connection is created here but not opened; later steps capture this object, so it
        // must exist before the helpers below are built.
        RebatesConnection = new SqlConnection(RebatesConnectionString);

        // Create Context to handle Query's
        Entities = new Entities.RebatesEntities(entConnectionStringBuilder.ConnectionString, Master.User);

        // Sub-contexts and helpers built from this receive the instance while Initialise is still
        // running. Any of them that reads another property in its constructor sees only the
        // properties assigned above it, so reordering these lines can change what they see.
        Attachments = new AttachmentContext(this);

        Bracket = new BracketContext(this);

        Calculation = new CalculationContext(this);

        // CalculationHelper and RebatesHelper take the raw connection rather than this, and
        // CalculationHelper also takes the master user.
        CalculationHelper = new CalculationHelper(RebatesConnection, Master.User);

        Exclusion = new ExclusionContext(this);

        Group = new GroupContext(this);

        Inclusion = new InclusionContext(this);

        Rebate = new RebateContext(this);
        
        RebatesHelper = new RebatesHelper(RebatesConnection);
        
        PostedTransactions = new PostedTransactionContext(this);

        Project = new ProjectContext(this);

        TransactionExporter = new TransactionExporter(this);

        // TransactionHelper is given a ResultsTableManager over the shared connection.
        TransactionHelper = new TransactionHelper(this, new ResultsTableManager(RebatesConnection));

        UnpostedTransactions = new UnpostedTransactionContext(this);
            
        Cube = new CubeHelper(this);

        MappingHelper = new MappingHelper(this);

        SeasonalCalendar = new SeasonalCalendarContext(this);

        Schedule = new ScheduleContext(this);

        // The delete handler receives the unposted transactions, calculation master headers and
        // calculations sets plus the master user. The decorator wrapping it gets the same Entities
        // instance, so both act on one context.
        DeleteUnpostedTransactionsForProject =
            new CommandUnitOfWorkDecorator<int, RebatesEntities>(Entities,
                new DeleteUnpostedTransactionsForProjectCommandHandler(
                    this.Entities.RBTUnpostedTransactions,
                    this.Entities.RBTCalculationMasterHeaders,
                    this.Entities.RBTCalculations,
                    this.Master.User)
            );


        // Each query handler receives only the entity sets passed here, all drawn from the shared
        // Entities, so the queries see the same context as the delete command.
        GetCalculationFromSchedule = new GetCalculationFromScheduleQueryHandler(Entities.RBTMasterHeaders);
        GetScheduledProjects = new GetScheduledProjectsQueryHandler(this.Entities.RBTSetups);
        GetUnpostedResultSummaryForProject = new GetUnpostedResultsForProjectQueryHandler(
            this.Entities.RBTUnpostedTransactions,
            this.Entities.RBTCalculationMasterHeaders);
        GetPostedResultSummaryForProject = new GetPostedResultsForProjectQueryHandler(
            this.Entities.RBTCalculationMasterHeaders);
        GetUnpostedResultSummaryForRule = new GetUnpostedResultsForRuleQueryHandler(
            this.Entities.RBTUnpostedTransactions,
            this.Entities.RBTMasterHeaders,
            this.Entities.RBTCalculationMasterHeaders);
        GetPostedResultSummaryForRule = new GetPostedResultsForRuleQueryHandler(
            this.Entities.RBTPostedTransactions,
            this.Entities.RBTMasterHeaders);

    }

    #endregion
}
