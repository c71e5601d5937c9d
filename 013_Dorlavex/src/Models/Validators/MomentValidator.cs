/*
 * Checks one moment against the other custom periods of its period type. Its name must not repeat
 * another period's name, its end must come after its start, and its range must not overlap any
 * other period. The moment's own stored entry is excluded by ID, so an edited moment is not
 * compared with itself. Each check returns null when it passes or cannot run, and ValidateModel
 * drops the nulls.
 */
using Dorlavex.Models.Master;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public class MomentValidator : WebApiModelValidator<Moment>
    {
        private CustomPeriodType CustomPeriodType { get; set; }

        public MomentValidator(Moment moment, CustomPeriodType customPeriodType) : base(moment, Language.Moment)
        {
            this.CustomPeriodType = customPeriodType;
        }

        protected override HashSet<ValidationResult> ValidateModel()
        {
            // The set collapses any null results into one entry, which the Remove below discards.
            var validationResults = new HashSet<ValidationResult>()
            {
                ValidateUniqueNameAgainstExisting(),
                ValidateEndDateIsAfterStartDate(),
                ValidateNoOverlapWithExisting()
            };
            validationResults.Remove(null);
            return validationResults;
        }

        private ValidationResult ValidateEndDateIsAfterStartDate()
        {
            // An unset date is left to the property attributes, so no ordering message is added
            // for it.
            if (Model.End == default(System.DateTime) || Model.Start == default(System.DateTime))
            {
                // covered in the model validator
                return null;
            }
            // Equal start and end fail too, and the message is tied to the End member.
            if (Model.End <= Model.Start)
            {
                return new ValidationResult(Language.EndDateMustBeAfterStartDate, new List<string> { nameof(Moment.End) });
            }
            return null;
        }

        private ValidationResult ValidateNoOverlapWithExisting()
        {
            // With no saved period type (ID zero or less) or no loaded periods, there is nothing
            // stored to compare against.
            if (CustomPeriodType == null || CustomPeriodType.ID <= 0 || CustomPeriodType.CustomPeriods == null || Model.End == default(System.DateTime) || Model.Start == default(System.DateTime))
            {
                // covered in the model validator
                // and in the collection validator
                return null;
            }
            // The search runs three passes in a fixed order: first a period that encloses the
            // moment, then one the moment encloses, then a partial overlap. The first match found
            // is named in the message.
            CustomPeriod existing = this.CustomPeriodType.CustomPeriods.FirstOrDefault(cp => cp.ID != Model.ID && DateRangeChecker.Check(Model.Start, Model.End, cp.StartAt, cp.EndAt) == DateRangeResult.firstInsideSecond);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.MomentOverlapsWithAnotherMoment_, existing.Name));
            }
            existing = this.CustomPeriodType.CustomPeriods.FirstOrDefault(cp => cp.ID != Model.ID && DateRangeChecker.Check(Model.Start, Model.End, cp.StartAt, cp.EndAt) == DateRangeResult.firstContainsSecond);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.MomentOverlapsWithAnotherMoment_, existing.Name));
            }
            existing = this.CustomPeriodType.CustomPeriods.FirstOrDefault(cp => cp.ID != Model.ID && DateRangeChecker.Check(Model.Start, Model.End, cp.StartAt, cp.EndAt) == DateRangeResult.overlap);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.MomentOverlapsWithAnotherMoment_, existing.Name));
            }
            return null;
        }

        private ValidationResult ValidateUniqueNameAgainstExisting()
        {
            if (CustomPeriodType == null || CustomPeriodType.ID <= 0 || CustomPeriodType.CustomPeriods == null)
            {
                // covered in the model validator
                // and in the collection validator
                return null;
            }
            // The name comparison here is exact and case-sensitive.
            if (CustomPeriodType.CustomPeriods.Any(cp => cp.Name == Model.Name && cp.ID != Model.ID))
            {
                return new ValidationResult(Language.NameMustBeUnique, new List<string> { nameof(Moment.Name) });
            }
            return null;
        }
    }
}
