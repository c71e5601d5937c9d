/*
 * Checks whether a solution template can upgrade an installed solution. It gathers the template's
 * own validation messages and the upgrade checks into one list, and throws NotValidException with
 * a single report if any exist. The upgrade checks require the same name, a different version
 * date, matching presence of databases and a linked installed solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts.Solutions 
{
    internal static class SolutionTemplateUpgradeValidator {
        internal static void Validate(Solution templateToUpgradeWith, EFSolution currentlyInstalledSolution) {
            var validationMessages = ValidationUtilities.GetValidationMessages(templateToUpgradeWith);
            validationMessages.AddRange(ValidateSolutionForUpgrade(templateToUpgradeWith, currentlyInstalledSolution));

            if (validationMessages.Any()) {
                throw new NotValidException(new Report("Solution", templateToUpgradeWith.Name?.ToString(), validationMessages));
            }
        }
        
        private static bool IsCompatibleUpgrade(Solution templateToUpgradeWith, EFSolution currentlyInstalledSolution) {
            var hadDatabases = currentlyInstalledSolution.Databases.Count > 0;
            var hasDatabases = templateToUpgradeWith.Databases.Count > 0;
            // True when both have databases or neither does; for example, an installed solution
            // with two databases and a template with none is rejected.
            return hadDatabases && hasDatabases || !hadDatabases && !hasDatabases;
        }

        private static IEnumerable<Message> ValidateSolutionForUpgrade(Solution templateToUpgradeWith,
                                                                                            EFSolution currentlyInstalledSolution) {
            var validationMessages = new HashSet<Message>();

            if (templateToUpgradeWith.Name != currentlyInstalledSolution.Name) {
                validationMessages.Add(new Message(Language.TheProvidedSolutionFileHasADifferentSolutionNameToTheSolutionBeingUpgraded));
                // A different name returns at once, so no further upgrade messages are added for a
                // different solution.
                return validationMessages;
            }

            // Version dates less than one second apart, in either direction, count as the same
            // version; for example, dates 0.4 seconds apart are rejected.
            if (Math.Abs((currentlyInstalledSolution.VersionDate - templateToUpgradeWith.VersionDate).TotalSeconds) < 1) {
                validationMessages.Add(new Message(Language.SuppliedVersionIsTheSameAsTheInstalledVersion));
            }

            if (!IsCompatibleUpgrade(templateToUpgradeWith, currentlyInstalledSolution)) {
                validationMessages.Add(new Message(Language.YouCannotUpgradeBetweenASolutionWithDatabasesAndOneWithout));
            }

            if (!currentlyInstalledSolution.Linked) {
                validationMessages.Add(new Message(Language.UpgradeIsOnlyPossibleOnLinkedSolutions));
            }

            return validationMessages;
        }
    }
}
