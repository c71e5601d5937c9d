using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that deletes a statement; validated by DeleteStatementValidationDecorator.
    /// </summary>
    public interface IDeleteStatementCommand : ICommand
    {
        Statement Statement { get; }
    }
}
