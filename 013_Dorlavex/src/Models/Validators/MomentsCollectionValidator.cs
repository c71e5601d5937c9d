/*
 * Validates a list of moments as a group and then one by one. Within the list, each moment is
 * checked only against the earlier moments that passed, so a clash is reported once, on the later
 * moment. Names containing a pipe character are counted into a single message. Each moment then
 * gets its own MomentValidator, which is attached so its outcome feeds this validator's IsValid.
 */
using Dorlavex.Models.Master;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public class MomentsCollectionValidator : ModelCollectionValidator<IEnumerable<Moment>>
    {
        private CustomPeriodType CustomPeriodType { get; set; }
        private DorlavexMaster Master { get; set; }

        /// <summary>
        /// Looks up the stored custom period type by the incoming type's ID. When the lookup yields
        /// null, the moment validators skip their checks against stored periods.
        /// </summary>
        public MomentsCollectionValidator(PeriodType periodType, DorlavexMaster master) : base(periodType.Moments, "Moments")
        {
            this.Master = master;
            CustomPeriodType = this.Master.CustomPeriodTypes.Find(periodType.ID);
        }

        public MomentsCollectionValidator(List<Moment> moments, CustomPeriodType customPeriodType, DorlavexMaster master) : base(moments, "moments")
        {
            this.Master = master;
            CustomPeriodType = customPeriodType;
        }

        protected override void ValidateCollection()
        {
            ValidationResults.UnionWith(ValidateNoOverlapWithinCollection());
            ValidationResults.UnionWith(ValidatePresenceOfPipeCharacters());
            ValidationResults.Remove(null);
        }

        protected override void ValidateModels()
        {
            foreach (var moment in Collection)
            {
                var momentValidator = new MomentValidator(moment, CustomPeriodType);
                // TryValidate keeps one failing moment from stopping the loop, so every moment
                // gets its own report.
                momentValidator.TryValidate();
                this.AttachedValidators.Add(momentValidator);
            }
        }

        private ValidationResult CheckMomentAgainstCollection(Moment moment, List<Moment> collection)
        {
            // A moment missing its name or a date is skipped here, and the caller still adds it to
            // the accepted list.
            if (moment.Name == null || moment.End == default(DateTime) || moment.Start == default(DateTime))
            {
                // covered in the model validator
                return null;
            }
            //check uniqueness of the name
            if (collection.Any(m => m.Name == moment.Name))
            {
                return new ValidationResult(string.Format(Language.NameMustBeUnique_, moment.Name), new List<string> { nameof(Moment.Name) });
            }
            // check that it doesn't overlap with others
            Moment existing = collection.FirstOrDefault(m => DateRangeChecker.Check(moment.Start, moment.End, m.Start, m.End) == DateRangeResult.firstInsideSecond);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.Moment_OverlapsWithAnotherMoment_, moment.Name, existing.Name));
            }
            existing = collection.FirstOrDefault(m => DateRangeChecker.Check(moment.Start, moment.End, m.Start, m.End) == DateRangeResult.firstContainsSecond);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.Moment_OverlapsWithAnotherMoment_, moment.Name, existing.Name));
            }
            existing = collection.FirstOrDefault(m => DateRangeChecker.Check(moment.Start, moment.End, m.Start, m.End) == DateRangeResult.overlap);
            if (existing != null)
            {
                return new ValidationResult(string.Format(Language.Moment_OverlapsWithAnotherMoment_, moment.Name, existing.Name));
            }
            return null;
        }

        private List<ValidationResult> ValidateNoOverlapWithinCollection()
        {
            // Example: A runs 1–10 Jan, then B runs 5–15 Jan. A is checked against an empty list
            // and accepted. B overlaps A, yields "B overlaps A" and is not accepted, so a later C
            // is never compared with B.
            var successful = new List<Moment>();
            var results = new List<ValidationResult>();
            foreach (var moment in Collection)
            {
                var result = CheckMomentAgainstCollection(moment, successful);
                if (result != null)
                {
                    results.Add(result);
                }
                else
                {
                    successful.Add(moment);
                }
            }
            return results;
        }

        private List<ValidationResult> ValidatePresenceOfPipeCharacters()
        {
            // One message covers all offenders and carries how many names contain a pipe. Null
            // names are skipped.
            int count = 0;
            List<ValidationResult> results = new List<ValidationResult>();
            foreach (var moment in Collection)
            {
                if (moment.Name != null && moment.Name.Contains("|"))
                {
                    count++;
                }
            }
            if (count > 0)
            {
                results.Add(new ValidationResult(string.Format(Language.MomentsCannotContainPipeCharacters_, count)));
            }
            return results;
        }
    }
}
