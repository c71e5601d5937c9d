/*
 * Inputs for PerformClone: the new statement's name, its top-level dimension and whether that
 * dimension already exists, the loaded source statement with its details, and the service that
 * runs the clone.
 */
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class PerformCloneQuery : IQuery<Statement>
    {
        internal string NewClonedStatementName { get; set; }
        internal string NewClonedStatementTLD { get; set; }
        internal bool NewClonedStatementUsesExistingTLD { get; set; }
        internal SourceStatementWithDetails SourceStatement { get; set; }
        internal StatementsService StatementsService { get; set; }
    }
}
