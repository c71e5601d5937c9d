/*
 * Loads custom periods into the master store for one custom period type, either from a supplied
 * list or from a sync table. LoadCustomPeriods checks each incoming period against the type's
 * existing periods plus those already accepted in the same batch. It saves only when every period
 * passes, and leaves the failures in CustomPeriodValidationResults. LoadFromSyncItem reads rows
 * from the sync database, validates them as a collection, replaces the type's periods and saves.
 * CustomPeriodValidator returns the first rule a period breaks.
 */
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Validators;
using Shared;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Models.WebApi;
using Dorlavex.Models.Sync;

namespace Dorlavex.Models.Helpers
{
    public class CustomPeriodLoader
    {
        public CustomPeriodLoader(DorlavexMaster master, CustomPeriodType customPeriodType)
        {
            CustomPeriodType = customPeriodType;
            this.Master = master;
        }

        /// <summary>
        /// Rebuilt on each LoadCustomPeriods call and holds only failing results, so an empty list
        /// means the batch was saved.
        /// </summary>
        public List<CustomPeriodValidationResult> CustomPeriodValidationResults { get; set; }
        private CustomPeriodType CustomPeriodType { get; set; }
        private DorlavexMaster Master { get; set; }

        public bool LoadCustomPeriods(IEnumerable<CustomPeriod> customPeriods)
        {
            // Materialised once, so the existing periods are read a single time rather than on
            // every comparison.
            var originalCustomPeriods = CustomPeriodType.CustomPeriods.ToList();

            var validMoments = new List<CustomPeriod>();

            CustomPeriodValidationResults = new List<CustomPeriodValidationResult>();

            foreach (var customPeriod in customPeriods)
            {
                // Concat is lazy but is fully consumed inside ValidateCustomPeriod before
                // validMoments grows, so each period is compared with those accepted before it;
                // e.g. two new periods named alike: the first passes, the second fails the name
                // check.
                var comparisonPeriods = originalCustomPeriods.Concat(validMoments); // Compare with existing custom periods and any other new moments

                var validationResult = CustomPeriodValidator.ValidateCustomPeriod(customPeriod, comparisonPeriods);
                
                if (!validationResult.IsValid)
                {
                    CustomPeriodValidationResults.Add(validationResult);
                }
                else
                {
                    validMoments.Add(customPeriod); // Add to this list of periods to assist in checking valid dates as we go
                }
            }

            // Save all if there is no validation errors
            if (CustomPeriodValidationResults.Count == 0)
            {
                // All or nothing: a single invalid period means nothing is added and false is
                // returned, even for the periods that passed.
                Master.CustomPeriods.AddRange(validMoments);
                Master.SaveChanges();
                return true;
            }

            return false;
        }

        public void LoadFromSyncItem(string syncConnectionString, Item item)
        {
            using (var conn = new SqlConnection(syncConnectionString))
            {
                var itemValidator = new CustomPeriodSyncItemValidator(item, conn);
                itemValidator.Validate();

                // Values are then read by position, so name, start, end and year must be the first
                // four public columns.
                var rawData = conn.DataTable($"select {Shared.Utilities.GetPublicColumnNames(conn, item.TableName)} from [sync].{item.EscapedTableName}");

                var customPeriods = new List<Moment>();
                foreach (System.Data.DataRow row in rawData.Rows)
                {
                    // A null start or end becomes default(DateTime) and a null year becomes 0. The
                    // end date goes through EndOfDayForSqlServer. The casts throw
                    // InvalidCastException if a column holds another type.
                    customPeriods.Add(new Moment
                    {
                        Name = row[0].ToString().Trim(),
                        Start = row[1] != System.DBNull.Value ? (DateTime)row[1] : default(DateTime),
                        End = row[2] != System.DBNull.Value ? ((DateTime)row[2]).EndOfDayForSqlServer() : default(DateTime),
                        Year = row[3] == System.DBNull.Value ? 0 : (int)row[3]
                    });
                }

                // Removal is only staged in the context, and SaveChanges below writes it together
                // with the new periods.
                Master.CustomPeriods.RemoveRange(CustomPeriodType.CustomPeriods); // Clear existing moments

                var cpValidator = new MomentsCollectionValidator(customPeriods, CustomPeriodType, Master);
                cpValidator.Validate();

                var cpMapper = new MomentMapper();
                foreach (var cp in cpMapper.WebApiToMasterMany(customPeriods)) // if we didn't throw until now we are all valid and can create the master models here
                {
                    CustomPeriodType.CustomPeriods.Add(cp);
                }

                Master.SaveChanges();
            }
        }
    }

    public static class CustomPeriodValidator
    {
        /// <summary>
        /// Checks run in a fixed order and the first failure is returned: end before start,
        /// duplicate name, then sub-period, overlap and superset against the filtered comparison
        /// periods. A period that passes all of them keeps IsValid true.
        /// </summary>
        public static CustomPeriodValidationResult ValidateCustomPeriod(CustomPeriod customPeriod, IEnumerable<CustomPeriod> comparisonCustomPeriods)
        {
            var result = new CustomPeriodValidationResult
            {
                CustomPeriodName = customPeriod.Name,
                IsValid = true
            };

            comparisonCustomPeriods = comparisonCustomPeriods.Where(cp => customPeriod.ID == 0 || cp.ID != customPeriod.ID); // Don't compare periods with an existing id. Ids will only match if a user is editing and saving an item where no dates have been changed.
            comparisonCustomPeriods = comparisonCustomPeriods.Where(cp => cp.CustomPeriodTypeID == customPeriod.CustomPeriodTypeID); // Don't compare periods with other custom period types. This is important for the csv loader. E.g. Loading regions on the same day as weeks would fail.

            // Equal start and end pass here; e.g. a start of 1 March with an end of 28 February
            // fails with InvalidField EndDate.
            if (customPeriod.EndAt < customPeriod.StartAt)
            {
                result.IsValid = false;
                result.InvalidField = "EndDate";
                result.Message = MultiLingual.LanguageResources.Language.EndDateMustBeAfterStartDate;
                return result;
            }

            // Check duplicate names
            if (comparisonCustomPeriods.Any(cp => cp.Name == customPeriod.Name))
            {
                // Reached on an exact, case-sensitive name match, so "Week 1" and "week 1" do not
                // collide.
                result.IsValid = false;
                result.InvalidField = "Name";
                result.Message = MultiLingual.LanguageResources.Language.NameMustBeUnique;
                return result;
            }

            // Each range check passes the new period first to DateRangeChecker, and the result
            // kind decides the flagged field: StartDate for sub-period and overlap, EndDate for
            // superset.
            var comparrisonCustomPeriod = comparisonCustomPeriods.FirstOrDefault(cp => DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.SubPeriod); // Check the new moment is not a subperiod of an existing one
            if (comparrisonCustomPeriod != null)
            {
                result.IsValid = false;
                result.InvalidField = "StartDate";
                result.Message = $"{string.Format(MultiLingual.LanguageResources.Language.MomentOverlapsWithAnotherMoment_, comparrisonCustomPeriod.Name)}";
                return result;
            }
            
            comparrisonCustomPeriod = comparisonCustomPeriods.FirstOrDefault(cp => DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.Overlap); // Check if the moment is overlapping another moment
            if (comparrisonCustomPeriod != null)
            {
                result.IsValid = false;
                result.InvalidField = "StartDate";
                result.Message = $"{string.Format(MultiLingual.LanguageResources.Language.MomentOverlapsWithAnotherMoment_, comparrisonCustomPeriod.Name)}";
                return result;
            }

            comparrisonCustomPeriod = comparisonCustomPeriods.FirstOrDefault(cp => DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.SuperSet); // Check if the moment is overlapping another moment
            if (comparrisonCustomPeriod != null)
            {
                result.IsValid = false;
                result.InvalidField = "EndDate";
                result.Message = $"{string.Format(MultiLingual.LanguageResources.Language.MomentOverlapsWithAnotherMoment_, comparrisonCustomPeriod.Name)}";
                return result;
            }

            return result;
        }
    }

    /// <summary>
    /// One validation outcome; InvalidField and Message are set only when IsValid is false.
    /// </summary>
    public class CustomPeriodValidationResult
    {
        public string CustomPeriodName { get; set; }
        public string InvalidField { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
