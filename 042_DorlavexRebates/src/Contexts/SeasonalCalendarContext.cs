/*
 * Manages seasonal calendars, each a named set of monthly percentage values whose CalendarData is
 * kept as JSON in the entity's Data column. Every read parses that JSON and every write serializes
 * it, separately from the inherited field mapping. Validate requires a unique name, exactly
 * SeasonalCalendar.NUMBER_OF_MONTHS values, and a total of exactly 100. Calendars reach rebates
 * through bracket headers; once a linked rebate has a posted calculation, the calendar can no
 * longer be updated or deleted. Clone copies a calendar under a new name inside a database
 * transaction, and Delete first clears unposted calculation data from the rebates that use the
 * calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using Dorlavex.Rebates.Domain;

namespace Dorlavex.Rebates.Contexts
{
    public class SeasonalCalendarContext : EntityContext<SeasonalCalendar, RBTSeasonalCalendar>
    {
        internal SeasonalCalendarContext(RebatesContext rebates) : base(rebates)
        {
        }

        /// <summary>
        /// Rebuilds a model from the stored calendar, renames it and passes it through Create, so
        /// the copy gets the same validation and its new ID ends up in the returned model. Any
        /// exception rolls the transaction back and is rethrown.
        /// </summary>
        public SeasonalCalendar Clone(int id)
        {
            var existingSeasonalCalendar = GetEntityByID(id);

            using (var transaction = Rebates.Entities.Database.BeginTransaction())
            {
                try
                {
                    var newSeasonalCalendar = CreateModelFromEntity(existingSeasonalCalendar);

                    newSeasonalCalendar.Data = CalendarData.FromJson(existingSeasonalCalendar.Data);
                    newSeasonalCalendar.Name = GetUniqueSeasonalCalendarName(newSeasonalCalendar.Name);

                    Create(newSeasonalCalendar);

                    transaction.Commit();

                    return newSeasonalCalendar;
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Counts bracket header rows, not distinct rebates, so a rebate with two brackets on this
        /// calendar adds two to the count.
        /// </summary>
        public int CountOfAttachedRebates(int seasonalCalendarID)
        {
            return Rebates.Entities.RBTBracketHeaders.Count(b => b.SeasonalCalendarID == seasonalCalendarID);
        }

        public void Create(SeasonalCalendar model)
        {
            Validate(model);

            var entity = new RBTSeasonalCalendar();

            MapModelToEntity(model, entity);

            entity.Data = model.Data.ToJson();

            Rebates.Entities.RBTSeasonalCalendars.Add(entity);

            Rebates.Entities.SaveChanges(true);

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {

            var entity = GetEntityByID(id);

            // Throws before anything is removed if any linked rebate has a posted calculation.
            ValidateNoPostedTransactions(id);

            if (CountOfAttachedRebates(id) > 0 && !IsCalendarAttachedToPostedTransactions(id)) {
                // Walks from each bracket header to its rebate's master header; Distinct ensures a
                // rebate that uses the calendar in several brackets is handled only once.
                var existingRebateIDs = Rebates.Entities.RBTBracketHeaders.Where(b => b.SeasonalCalendarID == id).Select(b => b.RBTMasterDetail.RBTMasterHeader.ID).Distinct().ToList();
                foreach (var rebateID in existingRebateIDs)
                {
                    //Find unposted calculation
                    var unpostedCalculation = Rebates.Entities.RBTCalculationMasterHeaders.Where(c => c.MasterHeaderID == rebateID).Select(c => c.RBTCalculation).FirstOrDefault(c => !c.IsPosted);
                    // Only the first unposted calculation found for each rebate is handled, and a
                    // rebate with none is skipped.
                    if (unpostedCalculation != null)
                    {
                        //Delete all unposted transactions including the unposted header
                        Rebates.UnpostedTransactions.DeleteAllUnpostedTransactionsForRebate(rebateID, unpostedCalculation.ID, deleteOnlyIfNoUnpostedTransactions: true, deleteOnlyIfNoPostedTransactions: true);
                    }
                }
            }

            // The calendar row is removed only after the per-rebate cleanup, and the removal is
            // written by the final SaveChanges.
            Rebates.Entities.RBTSeasonalCalendars.Remove(entity);

            Rebates.Entities.SaveChanges(true);
        }

        public PageResponse<SeasonalCalendar> GetAll(PageRequest request)
        {

            IQueryable<RBTSeasonalCalendar> query = Rebates.Entities.RBTSeasonalCalendars;

            // Query applies the request to the set and returns the total count through the out
            // parameter, which the PageResponse carries alongside the page of models.
            var resultQuery = Query(out int count, query, request);

            var pageResponse = new PageResponse<SeasonalCalendar>(CreateModelsFromEntities(resultQuery), count); ;

            var updatedResults = pageResponse.Results.ToList();

            foreach (var model in updatedResults)
            {
                // The shared mapping does not fill Data, so each model is matched back to its
                // entity by ID in the result query and that entity's JSON is parsed.
                model.Data = CalendarData.FromJson(resultQuery.Single(entity => entity.ID == model.ID).Data);
            }

            pageResponse.Results = updatedResults;

            return pageResponse;
        }

        public IEnumerable<SeasonalCalendar> GetAll()
        {
            // Uses a default PageRequest, so the rows returned are whatever Query yields for those
            // defaults.
            var request = new PageRequest();

            return GetAll(request).Results;
        }

        public SeasonalCalendar GetByID(int id)
        {
            var entity = GetEntityByID(id);

            var model = CreateModelFromEntity(entity);

            model.Data = CalendarData.FromJson(entity.Data);

            return model;
        }

        public bool IsCalendarAttachedToPostedTransactions(int seasonalCalendarID)
        {
            // IsPosted is nullable and a null counts as not posted, so only calculations
            // explicitly marked true make this return true.
            return Rebates.Entities.RBTBracketHeaders.Any(b => b.SeasonalCalendarID == seasonalCalendarID && b.RBTMasterDetail.RBTMasterHeader.RBTCalculationMasterHeaders.Any(c => c.IsPosted.HasValue && c.IsPosted.Value));
        }

        public void Update(SeasonalCalendar model)
        {
            var entity = GetEntityByID(model.ID);

            Validate(model);

            ValidateNoPostedTransactions(model.ID);

            // Data is serialized by hand, as in Create, because the model holds parsed
            // CalendarData while the entity holds a JSON string.
            entity.Data = model.Data.ToJson();
            MapModelToEntity(model, entity);

            Rebates.Entities.SaveChanges(true);
        }

        private void Validate(SeasonalCalendar model)
        {
            var messages = ValidateModel(model);

            //Validate Name is Unique
            if (Rebates.Entities.RBTSeasonalCalendars.Where(c => c.ID != model.ID).Select(c => c.Name).Contains(model.Name))
            {
                // The query compares names only against other calendars, by excluding the model's
                // own ID, so updating a calendar without renaming it still passes.
                messages.Add(new Message(nameof(model.Name), CommonErrorMessages.NOT_UNIQUE));
            }

            // A null Data or a wrong number of values produces one message and skips the sum,
            // which needs the values to exist.
            if (model.Data == null || model.Data.Values.Count != SeasonalCalendar.NUMBER_OF_MONTHS)
            {
                messages.Add(new Message(nameof(model.Data), SeasonalCalendarErrorMessages.CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES));
            }
            else
            {
                var totalPercentage = model.Data.Values.Select(i => i.Value).Sum();
                // The total must be exactly 100; values summing to 99 or to 101 each add a
                // message.
                if (totalPercentage != 100)
                    messages.Add(new Message(nameof(model.Data), string.Format("SUM_OF_VALUES_MUST_BE_EQUAL_TO:{0}", 100)));
            }

            // All messages are gathered first and thrown together in one NotValidException, so the
            // caller sees every failed rule at once.
            if (messages.Any())
            {
                throw new NotValidException(new Report
                {
                    Type = "SeasonalCalendar",
                    Name = model.ID.ToString(),
                    Messages = messages
                });
            }
        }

        /// <summary>
        /// Shared by Update and Delete so that neither can change a calendar whose rebates have a
        /// posted calculation.
        /// </summary>
        private void ValidateNoPostedTransactions(int seasonalCalendarID)
        {
            if (IsCalendarAttachedToPostedTransactions(seasonalCalendarID))
            {
                var messages = new List<Message>
                {
                    new Message(string.Format(SeasonalCalendarErrorMessages.CANNOT_DELETE_OR_UPDATE_SEASONAL_CALENDAR_HAS_POSTED_TRANSACTIONS))
                };
                throw new NotValidException(new Report
                {
                    Type = "SeasonalCalendar",
                    Name = seasonalCalendarID.ToString(),
                    Messages = messages
                });
            }
        }

        private string GetUniqueSeasonalCalendarName(string seasonalCalendarName)
        {
            // Every stored calendar name, the source's included, is passed to
            // Utilities.CreateUniqueName, and its result becomes the clone's name.
            var seasonalCalendarNames = Rebates.Entities.RBTSeasonalCalendars.Select(sc => sc.Name);
            return Utilities.CreateUniqueName(seasonalCalendarName, seasonalCalendarNames);
        }
    }
}
