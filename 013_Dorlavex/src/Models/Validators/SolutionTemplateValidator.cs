/*
 * Checks a solution template before it is installed, or before it upgrades an installed solution;
 * the constructor chosen sets the mode. Install mode rejects a name already in the given list.
 * Upgrade mode requires the same name, a different version date, and the same choice of having
 * databases or not. Results are gathered into a set of error messages and turned into a
 * ValidationReport.
 */
using Dorlavex.Master.Models.Solutions;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Dorlavex.Models.Validators;

namespace Dorlavex.Models.Validators
{
    public class SolutionTemplateValidator : ModelValidator<Solution>
    {
        public enum ValidateFor
        {
            INSTALL,
            UPGRADE
        }

        /// <summary>
        /// Set only by the install constructor, just as InstalledSolution is set only by the
        /// upgrade one, so each mode reads only its own field.
        /// </summary>
        readonly IEnumerable<string> _existingSolutionNames;
        Models.Master.Solution InstalledSolution;
        ValidateFor Mode;

        public SolutionTemplateValidator(Solution template, IEnumerable<string> existingSolutionNames) : base(template)
        {
            _existingSolutionNames = existingSolutionNames;
            Mode = ValidateFor.INSTALL;
        }
        public SolutionTemplateValidator(Solution template, Models.Master.Solution solution) : base(template)
        {
            InstalledSolution = solution;
            Mode = ValidateFor.UPGRADE;
        }
        public override ValidationReport GetSerializableValidationReport()
        {
            // Collects the error texts into a set, so two results with the same text appear once.
            return new ValidationReport { Messages = new HashSet<string>(ValidationResults.Select(r => r.ErrorMessage).ToList()) };
        }

        protected override HashSet<ValidationResult> ValidateModel()
        {
            var results = new HashSet<ValidationResult>();
            switch (Mode)
            {
                case ValidateFor.INSTALL:
                    results.UnionWith(ValidateSolutionForInstall());
                    break;
                case ValidateFor.UPGRADE:
                    results.UnionWith(ValidateSolutionForUpgrade());
                    break;
            }
            // Drops any null entry from the set before returning it.
            results.Remove(null);
            return results;
        }
        /// <summary>
        /// True when both sides have databases or both have none; e.g. an installed solution with 2
        /// databases and a template with 0 gives false.
        /// </summary>
        bool IsCompatibleUpgrade()
        {
            if (InstalledSolution.Databases.Count > 0)
                return Model.Databases.Count > 0;
            return Model.Databases.Count == 0;
        }
        private HashSet<ValidationResult> ValidateSolutionForInstall()
        {
            HashSet<ValidationResult> validationResults = new HashSet<ValidationResult>();
            // Contains uses default string equality, so this check is case-sensitive.
            if (_existingSolutionNames.Contains(Model.Name))
            {
                validationResults.Add(new ValidationResult(Dorlavex.MultiLingual.LanguageResources.Language.AVersionOfThisSolutionHasAlreadyBeenInstalled));
            }
            return validationResults;
        }
        private HashSet<ValidationResult> ValidateSolutionForUpgrade()
        {
            HashSet<ValidationResult> validationResults = new HashSet<ValidationResult>();
            if (Model.Name != InstalledSolution.Name)
            {
                validationResults.Add(new ValidationResult(Dorlavex.MultiLingual.LanguageResources.Language.TheProvidedSolutionFileHasADifferentSolutionNameToTheSolutionBeingUpgraded));
                // Returns at once, so a name mismatch is the only message; the date and database
                // checks do not run.
                return validationResults;
            }
            // Removes sub-second ticks from both dates, so 10:15:30.750 and 10:15:30.200 compare
            // equal. == compares ticks only, whatever the Kind.
            var trimmedInstalledDate = System.DateTime.SpecifyKind(InstalledSolution.VersionDate.AddTicks(-(InstalledSolution.VersionDate.Ticks % System.TimeSpan.TicksPerSecond)), System.DateTimeKind.Utc);
            var trimmedModelDate = System.DateTime.SpecifyKind(Model.VersionDate.AddTicks(-(Model.VersionDate.Ticks % System.TimeSpan.TicksPerSecond)), System.DateTimeKind.Utc);

            if (trimmedInstalledDate == trimmedModelDate)
            {
                validationResults.Add(new ValidationResult(Dorlavex.MultiLingual.LanguageResources.Language.SuppliedVersionIsTheSameAsTheInstalledVersion));
            }

            if (!IsCompatibleUpgrade())
            {
                validationResults.Add(new ValidationResult(Dorlavex.MultiLingual.LanguageResources.Language.YouCannotUpgradeBetweenASolutionWithDatabasesAndOneWithout));
            }

            return validationResults;
        }
    }
}
