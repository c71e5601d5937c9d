using Dorlavex.Models.WebApi;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public abstract class Validator : IValidator
    {
        /// <summary>
        /// Results of the validation process
        /// </summary>
        public HashSet<ValidationResult> ValidationResults { get; private set; } = new HashSet<ValidationResult>();
        /// <summary>
        /// Other validators that are internal to this one, that should contribute to this overall report
        /// </summary>
        protected HashSet<IValidator> AttachedValidators { get; set; } = new HashSet<IValidator>();
        protected bool Validated = false;

        public abstract ValidationReport GetSerializableValidationReport();
        /// <summary>
        /// Try catch wrapper to the main validation method
        /// </summary>
        public abstract void TryValidate();
        /// <summary>
        /// Validation process, that could throw if anything went wrong at this validator level or one of its attached validators
        /// </summary>
        public abstract void Validate();

        /// <summary>
        /// Returns true if validation has run and was successful, false validation was run and failed, null otherwise
        /// </summary>
        public bool? IsValid() {
            // Null means "not run yet", so callers must check HasValue before reading Value.
            if (!Validated)
            {
                return null;
            }
            // Attached validators that have not run return null and count as failures here.
            return ValidationResults.Count == 0 && (AttachedValidators.Count == 0 || AttachedValidators.All(v => v.IsValid().HasValue && v.IsValid().Value));
        }

        protected List<T> GetAttachedValidatorsReports<T>() where T : ValidationReport
        {
            List<T> reports = new List<T>();
            foreach (IValidator validator in this.AttachedValidators)
            {
                var report = validator.GetSerializableValidationReport();
                // Reports of other types, and the null reports that valid collection validators
                // return, are skipped.
                if (report is T)
                {
                    reports.Add(report as T);
                }
            }
            return reports;
        }

        protected void Reset()
        {
            this.ValidationResults.Clear();
            // Attached validators are rebuilt on every run, so they must be re-added after Reset.
            this.AttachedValidators.Clear();
            Validated = false;
        }
    }
}
