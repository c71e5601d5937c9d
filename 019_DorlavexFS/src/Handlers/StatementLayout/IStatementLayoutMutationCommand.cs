/*
 * Contract for layout commands: the layout being changed and its database ID.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public interface IStatementLayoutMutationCommand : IUpdateModelCommand<Models.StatementLayout>
    {
        Models.StatementLayout StatementLayout { get; }

        int DatabaseID { get; }
    }
}
