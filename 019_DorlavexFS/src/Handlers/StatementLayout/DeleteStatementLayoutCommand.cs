/*
 * Command that names, by ID, the statement layout to delete.
 */
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class DeleteStatementLayoutCommand
    {
        public int StatementLayoutID { get; set; }
    }
}
