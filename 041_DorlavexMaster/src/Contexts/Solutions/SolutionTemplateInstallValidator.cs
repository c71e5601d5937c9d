/*
 * Rejects a solution for installation by throwing NotValidException with one report holding every
 * message found. The messages are the solution's own validation messages, plus one when a linked
 * installed solution already has the same name.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts.Solutions
{
    public static class SolutionTemplateInstallValidator
    {
        /// <summary>
        /// Check the validity of an incoming file prior to installing as a new solution
        /// </summary> 
        public static void Validate(Solution solutionToInstall, IEnumerable<Dorlavex.Master.Models.Solution> installedSolutions)
        {
            var validationMessages = ValidationUtilities.GetValidationMessages(solutionToInstall);

            // An installed solution with the same name that is not linked does not block
            // installation.
            if (installedSolutions.Any(installedSolution => installedSolution.Name == solutionToInstall.Name && installedSolution.Linked))
            {
                validationMessages.Add(new Message(Language.AVersionOfThisSolutionHasAlreadyBeenInstalled));
            }
            
            if (validationMessages.Any())
            {
                throw new NotValidException(
                    new Report("Solution", solutionToInstall.Name?.ToString(), validationMessages));
            }
        }
    }
}
