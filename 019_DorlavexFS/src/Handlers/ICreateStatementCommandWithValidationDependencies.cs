using System.Collections.Generic;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that creates a statement, carrying what StatementValidationDecorator checks it against.
    /// </summary>
    public interface ICreateStatementCommandWithValidationDependencies : ICommand
    {
        Statement Statement { get; }

        IEnumerable<string> DatabaseDimensionNames { get; }

        IEnumerable<string> ChildDimensionNamesOfAccount { get; }
    }
}
