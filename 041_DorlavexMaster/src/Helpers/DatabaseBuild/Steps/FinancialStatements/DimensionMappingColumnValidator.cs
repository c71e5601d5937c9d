using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'DimensionMappingColumnValidator' command handler is responsible for doing pre-validation checks when a dimension is being mapped to the Account dimension. The following is checked:
    ///     - The dimension being mapped to Account does not already exist on the project
    /// </para>
    /// </summary>
    internal class DimensionMappingColumnValidator : ICommandHandler<DimensionMappingValidatorCommand>
    {
        /// <summary>
        /// Throws NotValidException, after logging it, if any project dimension's Name matches the
        /// column ignoring case. This checks Name, whereas other lookups here compare Title.
        /// </summary>
        public void Handle(DimensionMappingValidatorCommand command)
        {
            if (ValidationUtilities.CaseInsensitiveContains(new HashSet<string>(command.Project.Dimensions.Select(cd => cd.Name)), command.ColumnName))
            {
                string message = command.ColumnName + " already exists as a dimension";
                NotValidException exception = new NotValidException("Error", "Dimension Already Exists", message);
                command.Logger.Log(new LogEntry("ERROR", "Validation", message, exception: exception), true);
                throw exception;
            }
        }
    }
}
