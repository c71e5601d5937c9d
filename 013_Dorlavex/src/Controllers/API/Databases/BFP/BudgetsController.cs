/*
 * Web API endpoints for the budgets of one database: create, delete, get one or all, rename, and
 * publish records. Most actions turn the route's database identifier into an ordinal ID with
 * LookupDatabaseOrdinalId, then pass a command or query to a handler under
 * AppContext.Master.Budgets. Publishing is the longest path. It checks the request against the
 * stored budget and maps global IDs to names from the database's latest project. It then validates
 * every record and the dimension filters before calling the publish handler, raises notifications,
 * and returns the post-build modified time. Renaming also queues custom view jobs and, when
 * rebates are licensed, project updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using NLog;
using Dorlavex.Identity;
using Dorlavex.Master.BFP;
using Dorlavex.Master.BFP.BudgetCreation;
using Dorlavex.Master.BFP.BudgetDeletion;
using Dorlavex.Master.BFP.BudgetPublish;
using Dorlavex.Master.BFP.BudgetRename;
using Dorlavex.Master.BFP.BudgetRetrieval;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Events;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Models.BFP;
using Dorlavex.Models.Hangfire.Rebates;
using Shared.Exceptions;
using Shared.Time;

namespace Dorlavex.Controllers.API.Databases.BFP
{
    using Database = Dorlavex.Master.Models.Database;

    [RoutePrefix("api/databases/{databaseID}/budgets")]
    public class BudgetsController : BaseApiController
    {
        public BudgetsController(
            IRebates hangfireRebates,
            IDimensionFiltersValidator dimensionFiltersValidator,
            ILicenceSettingContext licenceSettings,
            IBudgetPeriodDateRangeCalculator budgetPeriodDateRangeCalculator,
            IDatabaseRepository databaseRepository,
            IDatabaseMetadataProvider databaseMetadataProvider)
        {
            BudgetPeriodDateRangeCalculator = budgetPeriodDateRangeCalculator;
            DatabaseRepository = databaseRepository;
            DatabaseMetadataProvider = databaseMetadataProvider;
            HangfireRebates = hangfireRebates;
            DimensionFiltersValidator = dimensionFiltersValidator;
            LicenceSettings = licenceSettings;
        }

        private IBudgetPeriodDateRangeCalculator BudgetPeriodDateRangeCalculator { get; }

        private IRebates HangfireRebates { get; }

        private IDimensionFiltersValidator DimensionFiltersValidator { get; }

        private ILicenceSettingContext LicenceSettings { get; }

        private IDatabaseRepository DatabaseRepository { get; }

        private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        [HttpPost]
        [Route("")]
        public BudgetResponse CreateBudget(Identifier<DatabaseId, DatabaseGuid> databaseID, CreateBudgetRequest request)
        {
            // The ordinal ID is used for the handler command. The global ID is also looked up
            // because ToBudget takes both.
            var databaseIdOrdinal = LookupDatabaseOrdinalId(databaseID);
            var budget = request.ToBudget(databaseIdOrdinal, LookupDatabaseGlobalId(databaseID));

            AppContext.Master.Budgets.CreateBudgetHandler.Handle(new CreateBudgetCommand()
            {
                Budget = budget,
                CreatingUserID = AppContext.Master.User.ID,
                CreatingUserName = AppContext.Master.User.Name,
                DatabaseID = databaseIdOrdinal.Value
            });

            return new BudgetResponse(budget);
        }

        [HttpDelete]
        [Route("{budgetID}")]
        public void DeleteBudget(Identifier<DatabaseId, DatabaseGuid> databaseID, int budgetID)
        {
            AppContext.Master.Budgets.DeleteBudgetHandler.Handle(new DeleteBudgetCommand(
                LookupDatabaseOrdinalId(databaseID).Value,
                budgetID,
                AppContext.Master.User.ID,
                AppContext.Master.User.Name));
        }

        [HttpGet]
        [Route("{budgetID}")]
        public BudgetResponse GetBudget(int databaseID, int budgetID)
        {
            // Unlike Create, Delete and GetBudgets, this action receives databaseID as a plain int
            // and passes it on without the ordinal lookup.
            var query = new GetBudgetQuery(databaseID, budgetID);
            var response = AppContext.Master.Budgets.GetBudgetHandler.Handle(query);

            // The handler returns null when no budget matches, and the action turns that into a
            // NotFoundException.
            if (response == null)
            {
                throw new NotFoundException(typeof(Budget));
            }

            return new BudgetResponse(response);
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<BudgetResponse> GetBudgets(Identifier<DatabaseId, DatabaseGuid> databaseID)
        {
            var query = new GetBudgetsQuery { DatabaseID = LookupDatabaseOrdinalId(databaseID).Value };

            // Select is lazy, so each BudgetResponse is built only when the result is enumerated,
            // after this method has returned.
            return AppContext.Master.Budgets.GetBudgetsHandler
                .Handle(query)
                .Select(b => new BudgetResponse(b));
        }

        [HttpPost]
        [Route("{budgetID}/records")]
        public BudgetPublishResponse PublishBudget(Identifier<DatabaseId, DatabaseGuid> databaseID, int budgetID, PublishBudgetRequest request)
        {
            var databaseIdOrdinal = LookupDatabaseOrdinalId(databaseID);

            // The two placeholders in the structured message are filled, in order, with the
            // ordinal database ID and the budget ID.
            Logger.Info("Publish budget: /api/databases/{database.id}/budgets/{budget.id}/records", databaseIdOrdinal.Value, budgetID);

            var budget = AppContext.Master.Budgets.GetBudgetHandler.Handle(new GetBudgetQuery(databaseIdOrdinal.Value, budgetID));
            if (budget == null)
            {
                throw new NotFoundException(typeof(Budget));
            }

            // The period type must be present, parse to a BudgetPeriodType name, and equal the
            // stored budget's type. Enum.TryParse here is case-sensitive.
            if (string.IsNullOrWhiteSpace(request.PeriodType))
            {
                throw new BadRequestException("Period type cannot be null or empty");
            }

            if (!Enum.TryParse(request.PeriodType, out BudgetPeriodType requestPeriodType))
            {
                throw new BadRequestException("Unknown period type: " + request.PeriodType);
            }

            if (requestPeriodType != budget.PeriodType)
            {
                throw new BadRequestException(string.Format("Period type for this budget '{0}' does not match period type in request '{1}'", budget.PeriodType, request.PeriodType));
            }

            // The custom period name is compared only for Custom budgets. For every other type it
            // is ignored.
            if (requestPeriodType == BudgetPeriodType.Custom && request.CustomPeriodName != budget.CustomPeriodTypeName)
            {
                throw new BadRequestException("Custom period type for this budget '" + budget.CustomPeriodTypeName + "' does not match custom period type in request '" + request.CustomPeriodName + "'");
            }

            if (request.Records == null || request.Records.Count == 0)
            {
                throw new BadRequestException("Must specify at least one record to publish");
            }

            // The span runs from the start of the period containing PeriodStart to the end of the
            // period containing PeriodEnd. If PeriodStart falls in the first of three periods and
            // PeriodEnd in the third, all three periods are covered in full.
            var budgetStartDate = BudgetPeriodDateRangeCalculator.GetPeriodDateRange(requestPeriodType, request.PeriodStart, request.CustomPeriodName).StartDate;
            var budgetEndDate = BudgetPeriodDateRangeCalculator.GetPeriodDateRange(requestPeriodType, request.PeriodEnd, request.CustomPeriodName).EndDate;

            if (budgetStartDate > budgetEndDate)
            {
                throw new BadRequestException("Budget start period cannot be after budget end period");
            }

            EFDatabase dbEntry = DatabaseRepository.GetEntityByID(databaseIdOrdinal.Value);
            // The latest project version supplies the dimension and measure global IDs that are
            // mapped to names below.
            Project p = Project.FromString(dbEntry.LatestVersion.Project);

            // When a filter carries a GlobalId, the project's dimension name replaces the filter's
            // Dimension text. A mismatch is only logged, and the project name wins. If no
            // dimension has that ID, SingleOrDefault sets Dimension to null. If several do, it
            // throws.
            foreach (DimensionFilter dimFilter in request.DimensionFilters ?? Enumerable.Empty<DimensionFilter>())
            {
                if (dimFilter.GlobalId != null)
                {
                    string dimName = p.Dimensions.Where(dim => dim.GlobalID == dimFilter.GlobalId)?.SingleOrDefault()?.Name;
                    if (!string.IsNullOrWhiteSpace(dimFilter.Dimension) && dimFilter.Dimension != dimName)
                    {
                        Logger.Warn("Dimension filter '{filter.dimension}' does not match dimension name '{project.dimension}' for global id '{globalid}'", dimFilter.Dimension, dimName, dimFilter.GlobalId);
                    }
                    dimFilter.Dimension = dimName;
                }
            }

            // In GlobalId format, record keys are GUID strings and are rewritten in place to
            // names. This must happen before validation, which compares names. A key that is not a
            // GUID makes Guid.Parse throw, and a GUID with no match, or more than one, makes
            // Single throw.
            if (request.DimensionAndMeasureFormat == DimensionAndMeasureFormat.GlobalId)
            {
                foreach (BudgetRecordRequest recordRequest in request.Records)
                {
                    recordRequest.Dimensions = recordRequest.Dimensions
                        .ToDictionary(kvp => p.Dimensions.Where(dim => dim.GlobalID == Guid.Parse(kvp.Key)).Single().Name, kvp => kvp.Value);

                    recordRequest.Measures = recordRequest.Measures
                        .ToDictionary(kvp => p.Measures.Where(measure => measure.GlobalID == Guid.Parse(kvp.Key)).Single().Name, kvp => kvp.Value);
                }
            }

            // Every record's period range must fall inside the budget span, and its dimension and
            // measure keys must match the budget's exactly. ToList forces all of these checks to
            // run before anything is published.
            var records = request.Records.Select(r =>
            {
                var recordPeriodDateRange = BudgetPeriodDateRangeCalculator.GetPeriodDateRange(requestPeriodType, r.Period, request.CustomPeriodName);

                ValidateDateRange(recordPeriodDateRange, budgetStartDate, budgetEndDate);
                ValidateDimensions(budget, r);
                ValidateMeasures(budget, r);

                return new BudgetRecord()
                {
                    Period = recordPeriodDateRange,
                    Dimensions = r.Dimensions,
                    Measures = r.Measures
                };
            }).ToList();

            // A null filter list becomes an empty one, so the command and the event always receive
            // a list.
            var dimensionFilters = request.DimensionFilters ?? new List<DimensionFilter>();

            if (dimensionFilters.Any())
            {
                // The filter checks run against request.Records after their keys have been mapped
                // to names, so global-ID requests are checked by name as well.
                ValidateDimensionFilters(budget, dimensionFilters, request.Records);
            }

            AppContext.Master.Budgets.PublishBudgetHandler.Handle(new PublishBudgetCommand()
            {
                DatabaseID = databaseIdOrdinal.Value,
                Budget = budget,
                BudgetID = budgetID,
                BudgetPeriod = new DateRange(budgetStartDate, budgetEndDate),
                DimensionFilters = dimensionFilters,
                Records = records
            });

            AppContext.Master.Items.NotifyPublishBudgetFinished();

            // Metadata is read after the publish handler has run. A missing PostBuildModifiedOn
            // therefore throws only after the records have been published.
            var postBuildModifiedOn = DatabaseMetadataProvider.GetMetadata(databaseIdOrdinal.Value).PostBuildModifiedOn;

            if (!postBuildModifiedOn.HasValue)
            {
                throw new Exception("Failed to fetch PostBuildModifiedOn value");
            }
            // Formatted with a 24-hour clock and no fractional seconds, for example 2 pm becomes
            // 14:00:00.
            var postBuildModifiedOnVal = postBuildModifiedOn.Value.ToString("yyyy-MM-dd HH:mm:ss");

            // A new GUID is made for every publish event and passed as its string form.
            Guid newGuid = Guid.NewGuid();
            AppContext.Events.Notify(new BudgetPublishedEvent(
                    budgetID,
                    databaseIdOrdinal.Value,
                    budgetEndDate,
                    dimensionFilters,
                    budget.Name,
                    budgetStartDate,
                    AppContext.Subdomain,
                    newGuid.ToString()
                )
            );

            return new BudgetPublishResponse(postBuildModifiedOnVal);
        }

        [HttpPut]
        [Route("{budgetID}")]
        public BudgetResponse UpdateBudget(int databaseID, int budgetID, RenameBudgetRequest request)
        {
            AppContext.Master.Budgets.RenameBudgetHandler.Handle(new RenameBudgetCommand()
            {
                BudgetID = budgetID,
                DatabaseID = databaseID,
                Name = request.Name,
                RenamingUserID = AppContext.Master.User.ID,
                RenamingUserName = AppContext.Master.User.Name
            });

            string masterConnectionString = AppContext.GetMasterConnectionString();

            // Custom view jobs for the whole database are queued after every rename.
            Hangfire.CustomView.QueueAllForDatabase(
                masterConnectionString,
                databaseID,
                AppContext.Subdomain);

            // Rebate project updates are queued only when the licence enables rebates. The
            // database record is loaded only in that case.
            if (LicenceSettings.IsRebatesEnabled)
            {
                Database database = DatabaseRepository.GetByID(databaseID);
                HangfireRebates.QueueProjectUpdatesForDatabase(
                    masterConnectionString,
                    database,
                    false,
                    AppContext.Subdomain);
            }

            // The budget is read again, so the response reflects the stored name after the rename.
            return new BudgetResponse(AppContext.Master.Budgets.GetBudgetHandler
                .Handle(new GetBudgetQuery(databaseID, budgetID)));
        }

        /// <summary>
        /// Both bounds are inclusive: a record that starts exactly at the budget start, or ends
        /// exactly at the budget end, passes.
        /// </summary>
        private void ValidateDateRange(DateRange recordPeriodDateRange, DateTime budgetStartDate, DateTime budgetEndDate)
        {
            if (recordPeriodDateRange.StartDate < budgetStartDate)
            {
                throw new BadRequestException("Request contains a budget record is for a period that is before the budget start period");
            }

            if (recordPeriodDateRange.EndDate > budgetEndDate)
            {
                throw new BadRequestException("Request contains a budget record is for a period that is after the budget end period");
            }
        }

        /// <summary>
        /// Except compares as sets with the default case-sensitive comparer, so key order and
        /// repeats do not matter. With budget dimensions {Region, Product}, a record with {Region,
        /// Colour} fails on Colour as unexpected before the check for the missing Product is
        /// reached.
        /// </summary>
        private void ValidateDimensions(Budget budget, BudgetRecordRequest record)
        {
            var expectedDimensions = budget.Dimensions.Select(d => d.Name);
            var actualDimensions = record.Dimensions.Keys;

            var unexpectedDimensions = actualDimensions.Except(expectedDimensions);
            if (unexpectedDimensions.Any())
            {
                throw new BadRequestException("Record has unexpected dimensions: " + string.Join(",", unexpectedDimensions));
            }

            var missingDimensions = expectedDimensions.Except(actualDimensions);
            if (missingDimensions.Any())
            {
                throw new BadRequestException("Record is missing dimensions: " + string.Join(",", missingDimensions));
            }
        }

        private void ValidateDimensionFilters(Budget budget, List<DimensionFilter> dimensionFilters, List<BudgetRecordRequest> budgetRecords)
        {
            // Name checking runs first. A filter whose Dimension was set to null by the global-ID
            // mapping is therefore reported here, because a null name does not match any non-null
            // budget dimension name, and never reaches the Equals calls in the third check.
            DimensionFiltersValidator.ValidateForInvalidDimensionNames(budget, dimensionFilters);
            DimensionFiltersValidator.ValidateNoDuplicateDimensionFilterNames(dimensionFilters);
            DimensionFiltersValidator.ValidateBudgetUpdateRecordsAreForSpecifiedDimensionFilters(budgetRecords, dimensionFilters);
        }

        /// <summary>
        /// Mirrors ValidateDimensions for measures: unexpected measure keys are reported first,
        /// then missing ones, both compared as case-sensitive sets.
        /// </summary>
        private void ValidateMeasures(Budget budget, BudgetRecordRequest record)
        {
            var expectedMeasures = budget.Measures.Select(d => d.Name);
            var actualMeasures = record.Measures.Keys;

            var unexpectedMeasures = actualMeasures.Except(expectedMeasures);
            if (unexpectedMeasures.Any())
            {
                throw new BadRequestException("Record has unexpected measures: " + string.Join(",", unexpectedMeasures));
            }

            var missingMeasures = expectedMeasures.Except(actualMeasures);
            if (missingMeasures.Any())
            {
                throw new BadRequestException("Record is missing measures: " + string.Join(",", missingMeasures));
            }
        }
    }
}
