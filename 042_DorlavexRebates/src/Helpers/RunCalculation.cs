/*
 * Runs a rebate calculation for one stored calculation record. It resolves the record, checks that
 * the project is active and prepares the results tables, then works through the active rules one
 * at a time. For each rule it builds a date window and cumulative periods from the first bracket
 * header, taken from the rule or from its alternate-bracket parent. It then loads transactions for
 * each period through generated queries and hands them to one of four calculation handlers.
 * Results become unposted transactions and calculation master header rows, saved through one
 * shared RebatesContext. An optional near-miss pre-pass over the partial plus first period
 * supplies a to-date amount to the main pass, and any rule failure makes the run throw once every
 * rule has been processed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Dorlavex.Rebates.Contexts;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Handlers;
using Dorlavex.Rebates.Handlers.NearMissResultsQueryHandler;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging.Instrumentation;
using Tracing = Shared.Logging.Instrumentation.Tracing;

namespace Dorlavex.Rebates.Helpers
{
  public class RunCalculation
  {
    /// <summary>
    /// Used as the activity name for the tracing span that most methods here open.
    /// </summary>
    private const string CLASS_NAME = nameof(RunCalculation);
    private static readonly NLog.Logger s_logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Not readonly. When the instance is built with 0, SetCalculation replaces this with the ID of
    /// the newest unposted calculation, and every later status or result write uses the replaced
    /// value.
    /// </summary>
    private int _calculationID;
    /// <summary>
    /// Owns the entity set, cube, master context and helper services. Every SaveChanges in this
    /// class goes through its Entities.
    /// </summary>
    private readonly RebatesContext _rebatesContext;
    /// <summary>
    /// When its TypedValue is false, ValidateMappingsAgainstMetadata returns at once and no mapping
    /// check happens.
    /// </summary>
    private readonly IRebatesMissingDatabaseElementsFailEarlySetting _missingDatabaseElementsFailEarlySetting;
    /// <summary>
    /// Built over the same rebates connection as the context. It is used once per run to prepare
    /// result tables before any rule is calculated.
    /// </summary>
    private readonly IResultsTableManager _resultsTableManager;




    /// <summary>
    /// Leaves the context, the setting and the table manager null and the ID at 0. Any method that
    /// reaches _rebatesContext needs the other constructor.
    /// </summary>
    public RunCalculation()
    {
    }

    /// <summary>
    /// The context is created first because the results table manager is built from that context's
    /// connection. A calculationID of 0 means the newest unposted calculation is chosen later by
    /// SetCalculation.
    /// </summary>
    public RunCalculation(Dorlavex.Master.MasterContext masterContext, string rebatesConnectionString,
      int calculationID, IRebatesMissingDatabaseElementsFailEarlySetting missingDatabaseElementsFailEarlySetting)
    {
      _rebatesContext = new RebatesContext(rebatesConnectionString, masterContext);
      _calculationID = calculationID;
      _missingDatabaseElementsFailEarlySetting = missingDatabaseElementsFailEarlySetting;

      _resultsTableManager = new ResultsTableManager(_rebatesContext.RebatesConnection);
    }

    /// <summary>
    /// Calculates every active rule of the calculation in turn. If cancellation is seen at the
    /// start of a rule, the method returns straight away, skipping the closing log entry, the final
    /// SaveChanges and the status update. If any rule failed, the method saves and then throws,
    /// wrapping the last error caught.
    /// </summary>
    public void Calculate(int databaseID, CancellationTokenSource cancellationTokenSource)
    {
      using var activity = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      s_logger.Info("Starting calculation for database {database.id}", databaseID);
      // Used only for the elapsed time in the completion log line.
      var successWatch = Stopwatch.StartNew();

      //ID was 0 if this was called from the UI.  If it's 0, use the most recent incomplete calculation.
      var calc = SetCalculation();
      // By this point calc.ID and _calculationID are the same, even when the constructor was given
      // 0.
      s_logger.Info("Starting calculation {calculationId}", calc.ID);


      // Find returns null for an unknown SetupID. The pattern below treats a missing setup the
      // same as an inactive one.
      var masterSetup = _rebatesContext.Entities.RBTSetups.Find(calc.SetupID);
      if (masterSetup is not { IsActive: true })
      {
        // The run ends here with a Failure status and no rules are touched; no exception is
        // thrown.
        _rebatesContext.CalculationHelper.SetStatusAndMessage((byte)CalculationStatus.Failure, "Project is deactivated", _calculationID);
        return;
      }

      _rebatesContext.CalculationHelper.SetStatusAndMessage((byte)CalculationStatus.Running, "", _calculationID);
      // Starts as Success and can only change to Failure, in the catch block.
      var calculationStatus = CalculationStatus.Success;

      // Metadata is fetched once and shared by validation, table preparation, queries and result
      // saving for every rule.
      var metaData = _rebatesContext.Master.DatabaseMetadataProvider.GetMetadata(databaseID);

      calc.AddLogEntry(CalculationStatus.Running.ToString());
      // Rules are reached through the calculation's link rows. Inactive rules are dropped here, so
      // they get no log entries, results or errors.
      var masterHeaders = calc.RBTCalculationMasterHeaders.Select(cmh => cmh.RBTMasterHeader).Where(cmh => cmh.Active).ToList();
      activity?.SetTag("calculation.project.id", calc.SetupID);
      activity?.SetTag("calculation.isScheduled", calc.IsScheduled);
      activity?.SetTag("calculation.rule.count", masterHeaders.Count);
      // Holds only the most recent rule exception. Earlier ones survive only in the logs and in
      // the per-rule error rows.
      Exception e = null;

      // Runs before the rule loop so result tables match the current metadata. A throw here is
      // outside the per-rule try, so it ends the whole run before any log entry is saved.
      _resultsTableManager.CreateOrUpdateResultsTables(masterSetup.ID, metaData);

      foreach (var activeMasterHeader in masterHeaders)
      {
        // A child span per rule, tagged with the rule ID. It is closed at the end of each loop
        // pass, including on continue and return.
        using var ruleActivity = Tracing.ActivitySource.StartActivityWithName("CalculateSingleRule", new Dictionary<string, object>
        {
          { "calculation.rule.id", activeMasterHeader.ID }
        });

        try
        {
          // Checked only before each rule. The inner Calculate checks again, but nothing stops a
          // handler that is already running.
          if (cancellationTokenSource is { Token.IsCancellationRequested: true })
          {
            // Leaves the whole method, not just the loop. Remaining rules, the closing status log,
            // SaveChanges and the status update are all skipped.
            return;
          }
          calc.AddLogEntry(CalculationStatus.Running.ToString(), activeMasterHeader.ID);
          // With fail-early on, a mapping missing from the metadata throws here. The catch block
          // then records it as this rule's failure.
          ValidateMappingsAgainstMetadata(masterSetup, activeMasterHeader, metaData);
          var activeMasterHeaderType = (RebateType)activeMasterHeader.Type;
          RBTMasterHeader parentMasterHeader = null;
          // Reloads the rule by ID from the entity set. Single throws unless exactly one row
          // matches, and that throw becomes a rule failure.
          var masterHeader = _rebatesContext.Entities.RBTMasterHeaders.Single(p => p.ID == activeMasterHeader.ID);

          // Only child rules with an alternate bracket master header get a parent. If that ID has
          // no row, SingleOrDefault leaves the parent null and the child is handled like a normal
          // rule further down.
          if (activeMasterHeaderType == RebateType.Child
              && masterHeader.AlternateBracketMasterHeaderID != null)
          {
            parentMasterHeader = _rebatesContext.Entities.RBTMasterHeaders.SingleOrDefault(p => p.ID == masterHeader.AlternateBracketMasterHeaderID.Value);
          }

          // The window merges the rule's own dates with the calculation's transaction months and,
          // for a child with a parent, the parent's dates as well.
          var calculationStart = DateFunctions.GetTotalCalculationPeriodStartDate(masterHeader.RBTMasterDetail.DateFrom, calc.TransactionStartMonth, parentMasterHeader?.RBTMasterDetail.DateFrom);
          var calculationEnd = DateFunctions.GetTotalCalculationPeriodEndDate(masterHeader.RBTMasterDetail.DateTo, calc.TransactionEndMonth, parentMasterHeader?.RBTMasterDetail.DateTo);

          // A child with a parent uses the parent's bracket headers. A rule with no bracket
          // headers skips all calculation but is still logged as Success.
          var brackets = (parentMasterHeader ?? masterHeader).GetBracketHeaders();
          if (brackets.Any())
          {
            // Only the first bracket header is used, both for the periods and for the calculation.
            var bracketHeader = brackets.First();
            var periods = DateFunctions.GetPeriods(masterHeader, null, bracketHeader, calculationStart, calculationEnd);
            var parentPeriods = DateFunctions.GetPeriods(parentMasterHeader, masterHeader, bracketHeader, calculationStart, calculationEnd);
            
            //calculate the total cumulative period from the start of the calculation
            //to speed up calculating the next row instead of doing it for the type

            if (periods == null)
            {
              // A null period list skips this rule only, and the remaining rules still run.
              continue;
            }

            // Joins the leading partial period and the first full period into a single cumulative
            // period, used only by the near-miss pre-pass below.
            var partialPeriod = new List<CumulativePeriod>
            {
              DateFunctions.GetCombinedPartialAndFirstPeriod(periods)
            };
            var parentPartialPeriod = new List<CumulativePeriod>
            {
              DateFunctions.GetCombinedPartialAndFirstPeriod(parentPeriods)
            };

            // The start of the combined period. If it falls before calculationStart, there is data
            // before the window that must be counted toward the first period.
            var startDate = partialPeriod.First().Start;

            // Stays null unless the near-miss pre-pass returns at least one result row. The main
            // pass then receives no to-date amount.
            decimal? nearMissFirstPeriodAmount = null;

            if (startDate < calculationStart) //Partial Period exists.
            {
              // A separate calculation object, so the pre-pass's unposted transactions attach to
              // it rather than to calc. It shares calc's rule links, setup and version but has no
              // ID assigned here.
              var toDateCalculation = new RBTCalculation
              {
                RBTCalculationMasterHeaders = calc.RBTCalculationMasterHeaders,
                RBTSetup = calc.RBTSetup,
                AppVersion = calc.AppVersion
              };

              // ProRata is switched off on the shared bracket header for the near-miss pass only,
              // and is restored afterwards even if the pass throws.
              var originalBracketHeaderProRata = bracketHeader.ProRata;
              bracketHeader.ProRata = false;
              IList<CalculationMasterHeader> nearMissFirstPeriodCalc;
              try
              {
                // The pre-pass runs with isNearMissCalculation true, so header rows are not
                // written to the results table and empty rows are not cleaned up. Its window runs
                // from the partial start to the end of the combined period.
                nearMissFirstPeriodCalc = Calculate(masterHeader, parentMasterHeader, partialPeriod, parentPartialPeriod, masterSetup, bracketHeader,
                  toDateCalculation, startDate,
                  partialPeriod.Last().End, //Change the calculation period to Partial + First Period
                  databaseID, metaData, cancellationTokenSource, null, true);
              }
              finally
              {
                bracketHeader.ProRata = originalBracketHeaderProRata; //set the original back for the full period
              }


              if (nearMissFirstPeriodCalc.Any())
              {
                // Adds up TotalAmount across every period row from the pre-pass. For example, rows
                // of 120 and 30 give 150. The nullable seed makes the running sum a decimal?.
                nearMissFirstPeriodAmount = nearMissFirstPeriodCalc.Aggregate((decimal?)0,
                  (
                    current,
                    result) => current + result.TotalAmount);
              }
            }

            // The main pass over the full window. Its return value is not used, because results
            // are written inside it.
            Calculate(masterHeader, parentMasterHeader, periods, parentPeriods, masterSetup, bracketHeader, calc,
              calculationStart, calculationEnd, databaseID, metaData, cancellationTokenSource, nearMissFirstPeriodAmount);
          }

          // Also reached by rules with no bracket headers. Rules whose periods were null never get
          // here, because continue skips this line.
          calc.AddLogEntry(CalculationStatus.Success.ToString(), activeMasterHeader.ID);
        }
        catch (Exception exception)
        {
          s_logger.Error(exception, "Error calculating results for rule {ruleId}", activeMasterHeader.ID);
          ruleActivity?.SetStatus(ActivityStatusCode.Error, exception.Message);

          e = exception;
          // The full exception text goes to the calculation log, while the shorter message below
          // is what the rule's header row stores.
          calc.AddLogEntry(exception.ToString(), activeMasterHeader?.ID);

          // A NotValidException carries a report, and the report's text is stored in place of the
          // plain message.
          var uiException = exception as NotValidException;
          var result = uiException != null ? uiException.Report.ToString() : exception.Message;

          _rebatesContext.CalculationHelper.WriteErrorToCalculationMasterHeader(activeMasterHeader.ID, _calculationID, result);

          // Marks the whole run as failed but lets the loop carry on with the next rule.
          calculationStatus = CalculationStatus.Failure;
        }
      }
      calc.AddLogEntry(calculationStatus.ToString());

      // Saves the log entries and LastRunDate. Helpers have already called SaveChanges along the
      // way, so most results are stored before this point.
      _rebatesContext.Entities.SaveChanges();
      s_logger.Info("Calculation {calculationId} completed with status '{status}' in {elapsed:l}", calc.ID, calculationStatus, successWatch.Elapsed.ToString());
      // Only Success and Failure can reach here. Failure throws after the save, so the log entries
      // and the results of rules that succeeded are already stored.
      switch (calculationStatus)
      {
        case CalculationStatus.Failure:
          activity?.SetStatus(ActivityStatusCode.Error);
          // The inner exception is only the last rule's error. If several rules failed, the rest
          // appear only in the log and the error rows.
          throw new Exception("ONE_OR_MORE_REBATES_HAVE_FAILED_DURING_CALCULATION", e);

        case CalculationStatus.Success:
          // Clears the status message that Running set earlier.
          _rebatesContext.CalculationHelper.SetStatusAndMessage((byte)calculationStatus, "", _calculationID);
          break;
      }
    }

    /// <summary>
    /// The next bracket is the one that covers one unit above the final bracket's upper bound. For
    /// example, a final bracket ending at 10000 looks up 10001. A null final bracket, or one with
    /// no upper bound, gives no next bracket.
    /// </summary>
    private static CalculationBracket GetNextBracket(RBTBracketHeader bracketHeader, decimal? growthPreviousPeriodBracketBasisTotal, CalculationBracket finalBracket)
    {
      if (finalBracket == null || !finalBracket.To.HasValue)
      {
        return null;
      }

      return bracketHeader.GetBracketCoveringCumulativeAmount(growthPreviousPeriodBracketBasisTotal, finalBracket.To.Value + 1);
    }


    /// <summary>
    /// Picks the value measure by rule type. Receivable and Payable map to their setup scalars, and
    /// any other type, such as Child, gets null.
    /// </summary>
    private static string GetCalculationBaseScalarForRebateType(RBTMasterHeader rule)
    {
      switch ((RebateType)rule.Type)
      {
        case RebateType.Receivable:
          return rule.RBTSetup.ReceivableCalculationBaseScalar.MappedToName;

        case RebateType.Payable:
          return rule.RBTSetup.PayableCalculationBaseScalar.MappedToName;

        default:
          return null;
      }
    }

    /// <summary>
    /// Picks the quantity measure by rule type. Only Receivable and Payable map to a scalar; every
    /// other type gets null.
    /// </summary>
    private static string GetQuantityScalarForRebateType(RBTMasterHeader masterHeader)
    {
      switch ((RebateType)masterHeader.Type)
      {
        case RebateType.Receivable:
          return masterHeader.RBTSetup.ReceivableCalculationQTYScalar.MappedToName;

        case RebateType.Payable:
          return masterHeader.RBTSetup.PayableCalculationQTYScalar.MappedToName;

        default:
          return null;
      }
    }

    /// <summary>
    /// Calculates one rule over the given periods and returns one header row per period result. It
    /// loads child and parent transactions, realigns the periods if needed, fetches the growth
    /// reference total, picks a handler and then saves the results. It returns an empty list when
    /// cancellation was requested or the bracket header has no details.
    /// </summary>
    private IList<CalculationMasterHeader> Calculate(RBTMasterHeader masterHeader,
      RBTMasterHeader parentMasterHeader, IList<CumulativePeriod> periods,
      IList<CumulativePeriod> parentPeriods, RBTSetup setup, RBTBracketHeader bracketHeader, RBTCalculation calculation,
      DateTime calculationStart, DateTime calculationEnd, int databaseID, DatabaseMetadata metaData,
      CancellationTokenSource cancellationTokenSource, decimal? nearMissFirstPeriodAmount, bool isNearMissCalculation = false)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      // A missing threshold becomes -1 before it is passed to the pro-rata and bracketed handlers.
      var retrospectiveThreshold = bracketHeader.RetrospectiveThreshold ?? -1;
      // Enum.Parse throws if the stored text is null or is not a RetrospectiveType name. The
      // caller then records that throw as a rule failure.
      var retrospectiveType = (RetrospectiveType)Enum.Parse(typeof(RetrospectiveType), bracketHeader.RetrospectiveType);

      if (cancellationTokenSource != null)
      {
        if (cancellationTokenSource.Token.IsCancellationRequested)
        {
          return new List<CalculationMasterHeader>();
        }
      }

      // A bracket header with no details produces no rows. No transactions are queried and nothing
      // is saved.
      if (!bracketHeader.RBTBracketDetails.Any())
      {
        return new List<CalculationMasterHeader>();
      }

      var (periodsWithTransactions, parentPeriodsWithTransactions) = LoadParentAndChildTransactions(masterHeader, parentMasterHeader, periods, parentPeriods, bracketHeader, setup,
        metaData);

      // When brackets accumulate over a period type other than the calculation period,
      // DateFunctions realigns the child and parent period maps before any handler runs.
      if (bracketHeader.BracketPeriodID != (byte)CumulativePeriodType.CalculationPeriod) //not the same calc period
      {
        (periodsWithTransactions, parentPeriodsWithTransactions) = DateFunctions.AdjustParentChildPeriods(periodsWithTransactions, parentPeriodsWithTransactions);
      }

      // Null for Standard brackets. Otherwise it is the bracket basis total for the reference
      // period, used by the growth-based bracket types.
      var growthPreviousPeriodBracketBasisTotal = GetPreviousAmountForGrowthBasedBrackets(setup, bracketHeader, calculationStart, calculationEnd, databaseID, metaData);
      Dictionary<CumulativePeriod, CalculationPeriodResult> periodsWithCalculationResults;

      // Handlers are tried in this order: fixed value, then pro-rata, then normal when there is no
      // parent, and otherwise child non-pro-rata. A fixed value rule therefore ignores ProRata,
      // and the near-miss pass, which turns ProRata off, falls into the bracketed or child branch.
      if (bracketHeader.CalculationMethodID == Convert.ToByte(BracketCalculationMethod.FixedValue))
      {
        //last calculation uses this bracket for fixed value rules
        periodsWithCalculationResults = CalculateFixedValueRule(masterHeader, periodsWithTransactions, bracketHeader, growthPreviousPeriodBracketBasisTotal, metaData);
      }
      else if (bracketHeader.ProRata)
      {
        periodsWithCalculationResults = CalculateProRataRule(parentMasterHeader, masterHeader, periodsWithTransactions, parentPeriodsWithTransactions,
            bracketHeader, metaData, growthPreviousPeriodBracketBasisTotal, retrospectiveThreshold,
            retrospectiveType);
      }
      else if (parentMasterHeader == null) //Normal Rebate
      {
        periodsWithCalculationResults = CalculateBracketedRule(masterHeader, periodsWithTransactions, bracketHeader,
          metaData, growthPreviousPeriodBracketBasisTotal, retrospectiveThreshold, retrospectiveType);
      }
      else
      {
        periodsWithCalculationResults = CalculateChildNonProRataRule(parentMasterHeader, periodsWithTransactions,
            parentPeriodsWithTransactions, setup, growthPreviousPeriodBracketBasisTotal);
      }

      // The last argument is false for the near-miss pre-pass, so its header rows are not written
      // to the results table.
      var calculationMasterHeaders = ProcessAndSaveCalculationResults(
          calculation, periodsWithCalculationResults, masterHeader, parentMasterHeader,
          periodsWithTransactions, bracketHeader, metaData,
          growthPreviousPeriodBracketBasisTotal, nearMissFirstPeriodAmount, !isNearMissCalculation);

      // Clears the detail tables of every unposted transaction on this calculation object,
      // including those from earlier rules. The details were already saved inside
      // ProcessAndSaveCalculationResults.
      ClearTransactions(calculation);

      return calculationMasterHeaders;
    }

    /// <summary>
    /// Builds the total and transactions queries for each period by filling a query object with the
    /// rule's based-on entity, include and exclude restrictions, stream and bracket basis. Entity
    /// names come from cube lookups, which read setup.DatabaseId.Value.
    /// </summary>
    private Dictionary<CumulativePeriod, CumulativePeriodQueries> BuildQueries(RBTMasterHeader masterHeader,
      RBTMasterHeader parentMasterHeader,
      IList<CumulativePeriod> periods, RBTBracketHeader bracketHeader, RBTSetup setup,
      DatabaseMetadata metaData)
    {
      var queryXmlsQuery = new GetRulesQueryXmlsQuery
      {
        BasedOnDimension = masterHeader.CalculationBasedOn.MappedToName,
        BasedOnLinkField = masterHeader.BasedOnLinkField,
        BasedOnName = GetBasedOnName(setup, masterHeader),
        Dimensions = metaData.Dimensions,
        Scalars = metaData.Scalars,
        Properties = metaData.TransactionProperties,
        Stream = GetStream(masterHeader, parentMasterHeader, setup),
        Retrospective = bracketHeader.Retrospective,
        Includes = masterHeader.RBTMasterRestrictIncludes
          .Select(include => new GetRulesQueryXmlsQueryCriteria
          {
            Dimension = include.RestrictBasedOn.MappedToName,
            EntityCode = include.RestrictLinkField,
            EntityName = _rebatesContext.Cube.GetEntityValue(setup.DatabaseId.Value, include.RestrictBasedOn.MappedToName, include.RestrictLinkField)
          }),
        Excludes = masterHeader.RBTMasterRestrictExcludes
          .Select(include => new GetRulesQueryXmlsQueryCriteria
          {
            Dimension = include.RestrictBasedOn.MappedToName,
            EntityCode = include.RestrictLinkField,
            EntityName = _rebatesContext.Cube.GetEntityValue(setup.DatabaseId.Value, include.RestrictBasedOn.MappedToName, include.RestrictLinkField)
          }),
        BracketBasis = bracketHeader.BracketBasis.MappedToName,
        HasMultipleBrackets = HasMultipleBrackets(bracketHeader),
        Periods = periods
      };

      // Parent based-on fields are added only for a child whose setup has a database, and only
      // when the project setting does not mark children as independent of their parent.
      if (parentMasterHeader != null && setup.DatabaseId.HasValue)
      {
        if (!_rebatesContext.Master.SystemSettingsRepository.Rebates_ChildNotBasedOnParentForProjectID(setup.ID))
        {
          queryXmlsQuery.ParentBasedOnDimension = parentMasterHeader.CalculationBasedOn.MappedToName;
          queryXmlsQuery.ParentBasedOnLinkField = parentMasterHeader.BasedOnLinkField;
          queryXmlsQuery.ParentBasedOnName = GetBasedOnName(setup, parentMasterHeader);
        }
      }

      return new GetRulesQueryXmlsQueryHandler().Handle(queryXmlsQuery);
    }

    /// <summary>
    /// The stream follows the parent's type when there is a parent, otherwise the rule's own type.
    /// Any type other than Payable, including Child, uses the receivable stream.
    /// </summary>
    private static string GetStream(RBTMasterHeader masterHeader, RBTMasterHeader parentMasterHeader, RBTSetup setup)
    {
      if (parentMasterHeader != null)
      {
        return parentMasterHeader.Type != (byte)RebateType.Payable
          ? setup.ReceivableCalculationStream.MappedToName
          : setup.PayableCalculationStream.MappedToName;
      }

      return masterHeader.Type != (byte)RebateType.Payable
        ? setup.ReceivableCalculationStream.MappedToName
        : setup.PayableCalculationStream.MappedToName;
    }

    /// <summary>
    /// Runs each period's queries and returns, per period, its transactions and a bracket basis
    /// total. The partial previous period is handled first and may have only a total query. Every
    /// other period uses its transactions query, and each one also overwrites the rule's
    /// TransactionDetailsTemplate.
    /// </summary>
    private Dictionary<CumulativePeriod, CumulativePeriodTransactions> LoadTransactions(RBTMasterHeader masterHeader, RBTMasterHeader parentMasterHeader, IList<CumulativePeriod> periods,
        RBTBracketHeader bracketHeader, RBTSetup setup, DatabaseMetadata metaData)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      var periodTransactions = new Dictionary<CumulativePeriod, CumulativePeriodTransactions>();
      // Throws a bare InvalidOperationException when the setup has no database, before any query
      // is built.
      var databaseID = setup.DatabaseId ?? throw new InvalidOperationException();
      var periodQueries = BuildQueries(masterHeader, parentMasterHeader, periods, bracketHeader, setup, metaData);

      var measure = bracketHeader.BracketBasis.MappedToName;

      // Only the first partial previous period is used. When there is none, FirstOrDefault returns
      // a default pair whose key is null and the block is skipped.
      var (startPeriod, queries) =
        periodQueries.FirstOrDefault(period => period.Key.IsPartialPreviousPeriod);
      if (startPeriod != null)
      {
        //We need some default behavior if fixed breaks when periods are collapsed, just presume first period.
        var calculationResultTransactions = new CumulativePeriodTransactions();
        periodTransactions.Add(startPeriod, calculationResultTransactions);
        var calculatedTotalValue = decimal.Zero;

        // The total query sets the sum first. If a transactions query also exists, the sum over
        // its rows replaces that value.
        if (queries.TotalQuery != null)
        {
          var totalResult = RunQueryHelper.RunQuery(_rebatesContext, queries.TotalQuery, databaseID, metaData);
          calculatedTotalValue = GetMeasureTotal(totalResult.Main, measure);
        }

        if (queries.TransactionsQuery != null)
        {
          var sortedTransactions = RunQueryHelper.RunQuery(_rebatesContext, queries.TransactionsQuery, databaseID, metaData);
          // Rows are sorted first and then converted one by one into CalculationTransaction
          // objects.
          calculationResultTransactions.TransactionDetails = QueryXmlHelper.SortTransactionDetails(sortedTransactions.Main).AsEnumerable().Select(CalculationTransaction.ConvertFromDataRow);
          calculatedTotalValue = GetMeasureTotal(sortedTransactions.Main, measure);
        }

        calculationResultTransactions.AddCalculatedTotal(new CalculatedTotal
        {
          Measure = measure,
          Value = calculatedTotalValue,
        });
      }

      // All the full periods, each of which is expected to carry a transactions query.
      var remainingPeriods = periodQueries.Where(period => !period.Key.IsPartialPreviousPeriod).ToList();

      foreach (var (period, queriesPair) in remainingPeriods)
      {
        var calculationResultTransactions = new CumulativePeriodTransactions();
        periodTransactions.Add(period, calculationResultTransactions);

        var sortedTransactions = RunQueryHelper.RunQuery(_rebatesContext, queriesPair.TransactionsQuery, databaseID, metaData);
        var calculatedTotalValue = GetMeasureTotal(sortedTransactions.Main, measure);

        calculationResultTransactions.AddCalculatedTotalAndTransactions(new CalculatedTotal
        {
          Measure = measure,
          Value = calculatedTotalValue
        }, QueryXmlHelper.SortTransactionDetails(sortedTransactions.Main));

        //the data explore queries are the same every time with the same columns in the same order
        //so we should be able to save this template every time and not worry about saving it multiple times.
        masterHeader.TransactionDetailsTemplate = sortedTransactions.Main.AsEnumerable().Any()
          ? new[] { sortedTransactions.Main.AsEnumerable().FirstOrDefault() }.CopyToDataTable()
          : sortedTransactions.Main;
      }

      return periodTransactions;
    }

    /// <summary>
    /// Sums the named column over all rows. An empty table gives 0, and a missing column makes the
    /// row indexer throw.
    /// </summary>
    private static decimal GetMeasureTotal(DataTable table, string measure)
    {
      return table.Rows.Cast<DataRow>().Sum(row => Convert.ToDecimal(row[measure]));
    }

    /// <summary>
    /// Child transactions always load. Parent transactions load only when there is a parent, using
    /// the child's bracket header and no grandparent; otherwise the second item is null.
    /// </summary>
    private Tuple<Dictionary<CumulativePeriod, CumulativePeriodTransactions>, Dictionary<CumulativePeriod, CumulativePeriodTransactions>>
      LoadParentAndChildTransactions(RBTMasterHeader masterHeader, RBTMasterHeader parentMasterHeader,
        IList<CumulativePeriod> periods, IList<CumulativePeriod> parentPeriods,
        RBTBracketHeader bracketHeader, RBTSetup setup, DatabaseMetadata metaData)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      var periodsWithTransactions = LoadTransactions(masterHeader, parentMasterHeader, periods, bracketHeader, setup,
        metaData);
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> parentPeriodsWithTransactions = null;
      if (parentMasterHeader != null)
      {
        parentPeriodsWithTransactions = LoadTransactions(parentMasterHeader, null, parentPeriods, bracketHeader, setup,
            metaData);
      }

      return new Tuple<Dictionary<CumulativePeriod, CumulativePeriodTransactions>, Dictionary<CumulativePeriod, CumulativePeriodTransactions>>
      (
        periodsWithTransactions,
        parentPeriodsWithTransactions
      );
    }

    /// <summary>
    /// Uses only the first calculated bracket and drops the partial previous period before calling
    /// the fixed value handler. Measures split Payable against every other type, so a Child rule
    /// gets receivable measures here.
    /// </summary>
    private static Dictionary<CumulativePeriod, CalculationPeriodResult> CalculateFixedValueRule(RBTMasterHeader masterHeader,
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> periods,
      RBTBracketHeader bracketHeader, decimal? growthPreviousPeriodAmount, DatabaseMetadata metadata)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      return new GetCalculationResultForFixedValueQueryHandler().Handle(new GetCalculationResultForFixedValueQuery
      {
        Bracket = GetCalculationBrackets(bracketHeader, growthPreviousPeriodAmount).First(),
        Periods = periods.Where(period => !period.Key.IsPartialPreviousPeriod).ToDictionary(pair => pair.Key, pair => pair.Value),
        BracketBasis = bracketHeader.BracketBasis.MappedToName,
        ValueMeasure = masterHeader.Type == (byte)RebateType.Payable ? masterHeader.RBTSetup.PayableCalculationBaseScalar.MappedToName
            : masterHeader.RBTSetup.ReceivableCalculationBaseScalar.MappedToName,
        QuantityMeasure = masterHeader.Type == (byte)RebateType.Payable ? masterHeader.RBTSetup.PayableCalculationQTYScalar.MappedToName
            : masterHeader.RBTSetup.ReceivableCalculationQTYScalar.MappedToName,
        CalculationPrecision = masterHeader.RBTSetup.CalculationPrecision,
        Scalars = metadata.Scalars.Select(scalar => scalar.Name).ToImmutableHashSet()
      });
    }

    /// <summary>
    /// Calculates a child against its parent's brackets and measures. Precision comes from the
    /// setup and the retrospective flag from the parent's bracket header.
    /// </summary>
    private static Dictionary<CumulativePeriod, CalculationPeriodResult> CalculateChildNonProRataRule(
      RBTMasterHeader parentMasterHeader,
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> periods,
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> parentPeriods,
      RBTSetup setup, decimal? growthPreviousPeriodBracketBasisTotal)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      var parentBracketHeader = parentMasterHeader.RBTMasterDetail.RBTBracketHeader;
      return new GetChildNonProRataCalculationResultsQueryHandler().Handle(new GetChildNonProRataCalculationResultsQuery
      {
        CalculationPrecision = setup.CalculationPrecision,
        PercentageMeasure = GetCalculationBaseScalarForRebateType(parentMasterHeader),
        QuantityMeasure = GetQuantityScalarForRebateType(parentMasterHeader),
        BracketBasisMeasure = parentMasterHeader.RBTMasterDetail.RBTBracketHeader.BracketBasis.MappedToName,
        Periods = periods,
        ParentPeriods = parentPeriods,
        Brackets = GetCalculationBrackets(parentBracketHeader, growthPreviousPeriodBracketBasisTotal),
        IsRetrospective = parentBracketHeader.Retrospective
      });
    }

    /// <summary>
    /// Turns the stored bracket details into calculation brackets according to the header's
    /// calculation type. The growth reference total is passed in for the growth-based types.
    /// </summary>
    private static IEnumerable<CalculationBracket> GetCalculationBrackets(RBTBracketHeader bracketHeader, decimal? growthPreviousPeriodBracketBasisTotal)
    {
      return new GetCalculationBracketsQueryHandler().Handle(new GetCalculationBracketsQuery
      {
        Brackets = bracketHeader.RBTBracketDetails,
        CalculationType = (BracketCalculationType)bracketHeader.CalculationTypeID,
        GrowthPreviousPeriodBracketBasisTotal = growthPreviousPeriodBracketBasisTotal
      });
    }
    
    /// <summary>
    /// Measures come from the parent when there is one. A seasonal calendar is loaded only when the
    /// header names one, and a null context or calendar service gives a null calendar.
    /// </summary>
    private Dictionary<CumulativePeriod, CalculationPeriodResult> CalculateProRataRule(RBTMasterHeader parentMasterHeader, RBTMasterHeader masterHeader, 
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> periods,
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> parentPeriods, RBTBracketHeader bracketHeader,
      DatabaseMetadata metadata, decimal? growthPreviousPeriodBracketBasisTotal, decimal retrospectiveThreshold, RetrospectiveType retrospectiveType)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      return new GetProRataCalculationResultsQueryHandler().Handle(new GetProRataCalculationResultsQuery
      {
        Periods = periods,
        ParentPeriods = parentPeriods,
        CalculationMethod = (BracketCalculationMethod)bracketHeader.CalculationMethodID,
        ValueMeasure = GetCalculationBaseScalarForRebateType(parentMasterHeader ?? masterHeader),
        QuantityMeasure = GetQuantityScalarForRebateType(parentMasterHeader ?? masterHeader),
        Brackets = GetCalculationBrackets(bracketHeader, growthPreviousPeriodBracketBasisTotal),
        BracketBasis = bracketHeader.BracketBasis.MappedToName,
        Scalars = metadata.Scalars.Select(scalar => scalar.Name).ToImmutableHashSet(),
        CalculationPrecision = masterHeader.RBTSetup.CalculationPrecision,
        SeasonalCalendar = bracketHeader.SeasonalCalendarID != null ? _rebatesContext?.SeasonalCalendar?.GetByID(bracketHeader.SeasonalCalendarID.Value).Data : null,
        RetrospectiveThreshold = retrospectiveThreshold,
        RetrospectiveType = retrospectiveType
      });
    }

    /// <summary>
    /// Handles a normal rule with no parent. The retrospective flag, the threshold and the type are
    /// passed straight through from the bracket header.
    /// </summary>
    private static Dictionary<CumulativePeriod, CalculationPeriodResult> CalculateBracketedRule(RBTMasterHeader masterHeader, //NOSONAR
          Dictionary<CumulativePeriod, CumulativePeriodTransactions> periods,
          RBTBracketHeader bracketHeader, DatabaseMetadata metadata, decimal? growthPreviousPeriodBracketBasisTotal, 
      decimal retrospectiveThreshold, RetrospectiveType retrospectiveType)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      return new GetCalculationResultsQueryHandler().Handle(new GetCalculationResultsQuery
      {
        Periods = periods,
        BracketBasis = bracketHeader.BracketBasis.MappedToName,
        CalculationMethod = (BracketCalculationMethod)bracketHeader.CalculationMethodID,
        ValueMeasure = GetCalculationBaseScalarForRebateType(masterHeader),
        QuantityMeasure = GetQuantityScalarForRebateType(masterHeader),
        Brackets = GetCalculationBrackets(bracketHeader, growthPreviousPeriodBracketBasisTotal),
        Retrospective = bracketHeader.Retrospective,
        Scalars = metadata.Scalars.Select(scalar => scalar.Name).ToImmutableHashSet(),
        CalculationPrecision = masterHeader.RBTSetup.CalculationPrecision,
        RetrospectiveThreshold = retrospectiveThreshold,
        RetrospectiveType = retrospectiveType
      });
    }

    /// <summary>
    /// Maps one bracket result to an unposted transaction row tied to the rule, its detail, the
    /// calculation and the cumulative period. The retrospective type text follows the result's
    /// Retrospective flag. The detail table takes its columns from the rule's
    /// TransactionDetailsTemplate.
    /// </summary>
    private static RBTUnpostedTransaction CreateUnpostedTransaction(RBTMasterHeader masterHeader, RBTCalculation calc,
      CumulativePeriod period, CalculationBracketResult unpostedTransaction)
    {
      return new RBTUnpostedTransaction
      {
        TransactionAmount = unpostedTransaction.TransactionAmount,
        TransactionQTY = unpostedTransaction.TransactionQuantity,
        PercentageAmount = unpostedTransaction.PercentageAmount,
        FixedAmount = unpostedTransaction.FixedAmount,
        MasterDetailID = masterHeader.RBTMasterDetail.ID,
        MasterID = masterHeader.ID,
        CalculationID = calc.ID,
        BracketDetailID = unpostedTransaction.Bracket.ID,
        TransactionDate = DateTime.Now,
        PayReceiveBasedOnID = masterHeader.RBTMasterDetail.BasedOnID,
        PayReceiveLinkField = masterHeader.RBTMasterDetail.BasedOnLinkField,
        Retrospective = unpostedTransaction.Retrospective,
        RetrospectiveType = unpostedTransaction.Retrospective ? RetrospectiveType.Retrospective.ToString() : RetrospectiveType.Prospective.ToString(),
        ProRata = unpostedTransaction.ProRata,
        TransactionDetails = unpostedTransaction.TransactionDetails.ToTransactionDetailsTable(masterHeader.TransactionDetailsTemplate),
        CumulativePeriodStart = period.Start,
        CumulativePeriodEnd = period.End,
        RetrospectiveThreshold = unpostedTransaction.RetrospectiveThreshold
      };
    }

    private static void ClearTransactions(RBTCalculation calculation)
    {
      //Clear out transactions, not needed after calculations.
      foreach (var unpostedTransaction in calculation.RBTUnpostedTransactions)
      {
        unpostedTransaction.TransactionDetails = null;
      }
    }

    /// <summary>
    /// Looks up the display name of the rule's based-on entity in the cube. It requires
    /// setup.DatabaseId to have a value.
    /// </summary>
    private string GetBasedOnName(RBTSetup setup, RBTMasterHeader masterHeader)
    {
      return _rebatesContext.Cube.GetEntityValue(
        setup.DatabaseId.Value,
        masterHeader.CalculationBasedOn.MappedToName,
        masterHeader.BasedOnLinkField
        );
    }

    /// <summary>
    /// Returns the bracket basis total over the reference period for growth brackets. It returns
    /// null for Standard brackets, for a missing basis, or when the basis is not a scalar present
    /// in the result.
    /// </summary>
    private decimal? GetPreviousAmountForGrowthBasedBrackets(RBTSetup setup, RBTBracketHeader bracketHeader,
      DateTime calculationStart, DateTime calculationEnd, int databaseID, DatabaseMetadata metaData)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      var calculationType = (BracketCalculationType)bracketHeader.CalculationTypeID;
      if (calculationType == BracketCalculationType.Standard || bracketHeader.BracketBasis == null)
      {
        return null;
      }

      var masterHeader = bracketHeader.RBTMasterDetail.RBTMasterHeader;
      var queryXML = QueryXmlHelper.CreateQueryXMLObject(
        calculationStart,
        calculationEnd,
        masterHeader,
        setup,
        GetBasedOnName(setup, masterHeader)
        );
      QueryXml.Period periodXML = null;

      QueryXmlHelper.AddRestrictions(_rebatesContext, metaData, queryXML, masterHeader, setup);
      if (calculationType == BracketCalculationType.RelativeFixed)
      {
        // RelativeFixed uses the configured start and end months directly. Either .Value throws if
        // that month is missing.
        var endMonth = bracketHeader.ReferencePeriodEndMonth.Value.Month;
        var endYear = bracketHeader.ReferencePeriodEndMonth.Value.Year;

        var startMonth = bracketHeader.ReferencePeriodStartMonth.Value.Month;
        var startYear = bracketHeader.ReferencePeriodStartMonth.Value.Year;

        periodXML = QueryXmlHelper.CreateMonthlyPeriod(startYear, startMonth, endYear, endMonth);
      }
      else if (calculationType == BracketCalculationType.RelativeOffset)
      {
        if (!bracketHeader.YearlyBracketPeriodStart.HasValue)
        {
          throw new ApplicationException("Bracket Period Start Date not set");
        }

        // RelativeOffset starts at the configured month in the calculation start's year and steps
        // back one year at a time while that year-long window still reaches calculationStart. For
        // example, with start month 4 and a start in June of year Y, April Y's window ends in
        // March Y+1, so it steps back to April Y-1. That window ends in March Y, before June, so
        // the loop stops.
        var startDate = new DateTime(calculationStart.Year, (int)bracketHeader.YearlyBracketPeriodStart, 1);

        while (startDate.AddYears(1).AddMinutes(-1) >= calculationStart)
        {
          startDate = startDate.AddYears(-1);
        }

        var endDate = startDate.AddYears(1).AddMinutes(-1);

        periodXML = QueryXmlHelper.CreateMonthlyPeriod(startDate.Year, startDate.Month, endDate.Year, endDate.Month);
      }
      else if (calculationType == BracketCalculationType.RelativeCalculation)
      {
        // RelativeCalculation uses the calculation window shifted back one year, at month
        // granularity.
        var startDate = calculationStart.AddYears(-1);
        var endDate = calculationEnd.AddYears(-1);
        periodXML = QueryXmlHelper.CreateMonthlyPeriod(startDate.Year, startDate.Month, endDate.Year, endDate.Month);
      }

      // For any other calculation type periodXML stays null and the query runs without a base
      // period.
      queryXML.View.BasePeriod = periodXML;

      var table = RunQueryHelper.RunQuery(_rebatesContext, queryXML, databaseID, metaData).Main;
      // Reads the basis mapping again by ID. The scalar must match its mapped name;
      // SingleOrDefault throws if two metadata scalars share that name.
      var measure = _rebatesContext.Entities.RBTMappings.Find(bracketHeader.BracketBasisID);
      var scalar = metaData.Scalars.SingleOrDefault(s => measure != null && s.Name == measure.MappedToName);
      if (scalar != null && table.Columns.Contains(scalar.Name))
      {
        return GetMeasureTotal(table, scalar.Name);
      }

      return null;
    }

    /// <summary>
    /// True when at least one detail has any from or to amount or growth bound. False when no
    /// detail has any, which includes an empty list.
    /// </summary>
    private static bool HasMultipleBrackets(RBTBracketHeader bracketHeader)
    {
      return !bracketHeader.RBTBracketDetails.All(bd =>
        !bd.BracketFromAmount.HasValue &&
        !bd.BracketToAmount.HasValue &&
        !bd.PercentageGrowthTo.HasValue &&
        !bd.PercentageGrowthFrom.HasValue);
    }

    /// <summary>
    /// Turns period results into header rows in order of start date. The partial period's basis
    /// total and the near-miss to-date amount are added to the first period only, then reset to 0
    /// and null. For example, a partial total of 500 and a first-period total of 2000 give 2500,
    /// while the second period uses only its own total.
    /// </summary>
    private IList<CalculationMasterHeader> ProcessAndSaveCalculationResults(
      RBTCalculation calculation,
      Dictionary<CumulativePeriod, CalculationPeriodResult> periodsWithCalculationResults,
      RBTMasterHeader masterHeader, RBTMasterHeader parentMasterHeader,
      Dictionary<CumulativePeriod, CumulativePeriodTransactions> periodsWithTransactions,
      RBTBracketHeader bracketHeader, DatabaseMetadata metadata, decimal? growthPreviousPeriodAmount, decimal? nearMissFirstPeriodAmount, bool persistResults)
    {
      using var _ = Tracing.ActivitySource.StartActivityWithClassName(CLASS_NAME);
      // For a child with a parent, the bracket basis and near-miss settings come from the parent.
      var ruleMaster = parentMasterHeader ?? masterHeader;
      var measure = ruleMaster.RBTMasterDetail.RBTBracketHeader.BracketBasis.MappedToName;
      var calculationMasterHeaders = new List<CalculationMasterHeader>();

      var partialPeriod =
        periodsWithTransactions.FirstOrDefault(period => period.Key.IsPartialPreviousPeriod);
      var totalCalculation = partialPeriod.Value?.GetCalculatedTotal(measure)?.Value ?? 0;

      foreach (var periodResult in periodsWithCalculationResults.OrderBy(result => result.Key.Start))
      {
        var (period, result) = periodResult;
        var periodTransactions = periodsWithTransactions[period];
        // Also adds this period's unposted transactions to the calculation and saves them.
        var unpostedTransactions = CreateTransactions(calculation, period, result, masterHeader, metadata);
        var calculatedTotal = (periodTransactions?.GetCalculatedTotal(measure)?.Value ?? 0) + totalCalculation;
        var nextBracket = GetNextBracket(bracketHeader, growthPreviousPeriodAmount, result.FinalBracket);

        NearMissResults nearMissResult = null;
        // Near-miss figures are computed only when the ruling master has a bracket header.
        // Otherwise those fields on the row stay null.
        if (ruleMaster.RBTMasterDetail.RBTBracketHeader != null)
        {
          nearMissResult = new NearMissResultsQueryHandler().Handle(new NearMissResultsQuery
          {
            CumulativePeriodToDateAmount = nearMissFirstPeriodAmount,
            CalculatedTotal = calculatedTotal,
            FinalBracket = result.FinalBracket,
            IsRetrospective = ruleMaster.RBTMasterDetail.RBTBracketHeader.Retrospective,
            NextBracket = nextBracket,
            UnpostedTransactions = unpostedTransactions
          });
        }

        // "Last" here means the final entry in the dictionary's own enumeration order, which the
        // OrderBy in the loop does not change.
        var isLastPeriodInCalculation = periodResult.Equals(periodsWithCalculationResults.Last());

        var calcMasterHeader = CreateCalculationMasterHeader(masterHeader, bracketHeader, result, nextBracket, nearMissResult, calculatedTotal, masterHeader.BasedOnLinkField,
          period, !unpostedTransactions.Any(), persistResults, isLastPeriodInCalculation);

        calculationMasterHeaders.Add(calcMasterHeader);

        //the first period is only a partial period so only results on the pre cumulative calculation should be added.
        nearMissFirstPeriodAmount = null;
        totalCalculation = 0;
      }

      if (persistResults)
      {
        CleanUpEmptyCalculationMasterHeaders(); //This is only for the last calculation, so no NM issues.
      }

      // Saves the detail tables for this rule's unposted transactions on the calculation object,
      // passing persistResults through.
      CreateTransactionDetails(calculation, masterHeader, metadata, persistResults);

      return calculationMasterHeaders;
    }

    /// <summary>
    /// Keeps only non-generated brackets that have a non-zero amount or at least one detail row,
    /// ordering prospective before retrospective and then by bracket bounds. Each one is added to
    /// the calculation and saved. The returned sequence is lazy, so every later enumeration runs
    /// the filter again.
    /// </summary>
    private IOrderedEnumerable<CalculationBracketResult> CreateTransactions(RBTCalculation calculation,
      CumulativePeriod period, CalculationPeriodResult calculationPeriodResult, RBTMasterHeader masterHeader,
      DatabaseMetadata metadata)
    {
      var unpostedTransactions = calculationPeriodResult.BracketResults
        .Where(br => br.Bracket?.IsGenerated == false && (br.PercentageAmount != decimal.Zero || br.FixedAmount != decimal.Zero || br.TransactionAmount != decimal.Zero || br.TransactionDetails.Count > 0))
        .OrderBy(br => br.Retrospective)
        .ThenBy(br => br.Bracket?.From)
        .ThenBy(br => br.Bracket?.To);
      foreach (var unpostedTransaction in unpostedTransactions)
      {
        var ut = CreateUnpostedTransaction(masterHeader, calculation,
          period, unpostedTransaction);
        calculation.RBTUnpostedTransactions.Add(ut);
      }

      _rebatesContext.Entities.SaveChanges();

      return unpostedTransactions;
    }

    private void CreateTransactionDetails(RBTCalculation calculation, RBTMasterHeader masterHeader,
      DatabaseMetadata metadata, bool persistResults)
    {
      // Dimension column names are formatted in place on each detail table before it is saved.
      foreach (var item in calculation.RBTUnpostedTransactions.Where(ut => ut.MasterID == masterHeader.ID))
      {
        ResultsTableManager.FormatDimensionColumnNames(metadata, item.TransactionDetails);
        _rebatesContext.TransactionHelper.SaveUnpostedTransactionDetails(item, metadata, persistResults);
      }
    }

    /// <summary>
    /// Adds every bracket result that has a detail collection into one row, where TotalAmount is
    /// fixed plus percentage amount. For example, a fixed amount of 100 and a percentage amount of
    /// 250 give 350. The row is written to the results table only when persisting, but SaveChanges
    /// runs either way.
    /// </summary>
    internal CalculationMasterHeader CreateCalculationMasterHeader(RBTMasterHeader masterHeader,
      RBTBracketHeader bracketHeader, CalculationPeriodResult calculationPeriodResults, CalculationBracket nextBracket,
      NearMissResults nearMissResults, decimal actualSpend,
      string basedOn, CumulativePeriod period, bool isZeroRow, bool persistResults, bool isLastPeriodInCalculation)
    {
      var transactionAmount = decimal.Zero;
      var transactionQuantity = decimal.Zero;
      var fixedAmount = decimal.Zero;
      var percentageAmount = decimal.Zero;
      foreach (var bracketResult in calculationPeriodResults.BracketResults)
      {
        if (bracketResult.TransactionDetails == null)
        {
          continue;
        }

        transactionAmount += bracketResult.TransactionAmount;
        transactionQuantity += bracketResult.TransactionQuantity;
        fixedAmount += bracketResult.FixedAmount;
        percentageAmount += bracketResult.PercentageAmount;
      }

      var master = new CalculationMasterHeader
      {
        ActualSpend = actualSpend,
        BasedOn = basedOn,
        CalculationID = _calculationID,
        FixedAmount = fixedAmount,
        CurrentRebateAmount = nearMissResults?.CurrentRebateAmount,
        IsZeroRow = isZeroRow,
        MasterHeaderID = masterHeader.ID,
        TotalAmount = fixedAmount + percentageAmount,
        TransactionAmount = transactionAmount,
        TransactionQuantity = transactionQuantity,
        CurrentBracket = GetBracketName(calculationPeriodResults.FinalBracket, bracketHeader.RBTBracketDetails),
        NextBracket = GetBracketName(nextBracket, bracketHeader.RBTBracketDetails),
        DistanceToNextBracket = nearMissResults?.DistanceToNextBracket,
        MaxRebateOnCurrentBracket = nearMissResults?.MaxRebateOnCurrentBracket,
        MinRebateOnNextBracket = nearMissResults?.MinRebateOnNextBracket,
        PercentageAmount = percentageAmount,
        PercentageOfBracket = nearMissResults?.PercentageOfBracket,
        CumulativePeriodStart = period.Start,
        CumulativePeriodEnd = period.End,
        IsLastPeriodInCalculation = isLastPeriodInCalculation
      };

      if (persistResults)
      {
        _rebatesContext.CalculationHelper.WriteResultsToCalculationMasterHeader(master);
      }

      _rebatesContext.Entities.SaveChanges();

      return master;
    }

    /// <summary>
    /// Removes the empty header rows for the resolved calculation ID through the calculation
    /// helper.
    /// </summary>
    internal void CleanUpEmptyCalculationMasterHeaders()
    {
      _rebatesContext.CalculationHelper.CleanUpEmptyCalculationMasterHeadersForCalculation(_calculationID);
    }

    /// <summary>
    /// Finds the stored detail for a bracket by ID and returns its formatted name. A null bracket
    /// gives null.
    /// </summary>
    private string GetBracketName(CalculationBracket bracket, IEnumerable<RBTBracketDetail> bracketDetails)
    {
      if (bracket == null)
      {
        return null;
      }

      var bracketDetail = bracketDetails.FirstOrDefault(b => b.ID == bracket.ID);
      return bracketDetail.GetFormattedBracketName();
    }

    /// <summary>
    /// Picks the highest-ID unposted calculation when the ID is 0, otherwise the exact ID, and
    /// throws if none is found. LastRunDate is set in UTC only when it is empty, and the caller's
    /// SaveChanges stores it.
    /// </summary>
    private RBTCalculation SetCalculation()
    {
      //Find the most recent incomplete calculation in case of a race condition where they deleted it while a job was queued.
      var calc = _calculationID == 0
        ? _rebatesContext.Entities.RBTCalculations.Where(c => c.IsPosted == false).OrderByDescending(c => c.ID).FirstOrDefault()
        : _rebatesContext.Entities.RBTCalculations.Where(c => c.ID == _calculationID).FirstOrDefault();

      if (calc == null)
      {
        throw new ApplicationException("Calculation settings not found");
      }

      // From here on _calculationID holds the real ID used for status and result writes.
      if (_calculationID == 0)
      {
        _calculationID = calc.ID;
      }

      if (!calc.LastRunDate.HasValue)
      {
        calc.LastRunDate = DateTime.UtcNow;
      }

      return calc;
    }

    /// <summary>
    /// When the setting is on, checks each distinct mapped branch, scalar and stream name of the
    /// project and rule against the metadata's dimensions, measures and streams. It throws a single
    /// exception that lists every missing name in sorted order. For example, a missing scalar Cost
    /// and a missing dimension Region give the message listing dimension 'Region', then measure
    /// 'Cost'.
    /// </summary>
    private void ValidateMappingsAgainstMetadata(RBTSetup setup, RBTMasterHeader activeMasterHeader,
      DatabaseMetadata metadata)
    {
      if (!_missingDatabaseElementsFailEarlySetting.TypedValue)
      {
        return;
      }

      // note RBTMappings aren't linked in EF due to:
      // 1. them being a pain to save as can have various combinations of mapped/unmapped at different levels
      // 2. not using them a lot client-side
      var mappings = setup.GetMappings().Concat(activeMasterHeader.GetRuleCalculationMappings()).ToList();

      // Except uses the default string comparer, so names match only on exact, case-sensitive
      // equality.
      var branchMappings = mappings
        .Where(m => m.Type == "BRANCH")
        .Select(m => m.MappedToName).Distinct();
      var scalarMappings = mappings
        .Where(m => m.Type == "SCALAR")
        .Select(m => m.MappedToName).Distinct();
      var streamMappings = mappings
        .Where(m => m.Type == "STREAM")
        .Select(m => m.MappedToName).Distinct();

      var invalidDimensions = branchMappings.Except(metadata.Dimensions.Select(d => d.Name))
        .Select(d => "dimension '" + d + "'");
      var invalidMeasures = scalarMappings.Except(metadata.Measures.Select(m => m.Name)).Select(m => "measure '" + m + "'");
      var invalidStreams = streamMappings.Except(metadata.Streams.Select(s => s.Name)).Select(s => "stream '" + s + "'");

      var messages = invalidDimensions.Concat(invalidMeasures).Concat(invalidStreams).OrderBy(s => s).ToList();
      if (messages.Any())
      {
        throw new Exception("The following mapped database elements do not exist: " + messages.Join(", ") + ".");
      }
    }
  }
}
