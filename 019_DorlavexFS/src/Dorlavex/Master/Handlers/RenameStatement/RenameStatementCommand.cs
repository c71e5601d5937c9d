/*
 * Carries a statement together with the name it is to receive.
 */
using Shared.CQS;

namespace Dorlavex.Master.Handlers.RenameStatement
{
    public class RenameStatementCommand
    {
        public string NewStatementName { get; set; }
        public Dorlavex.FS.Models.Statement Statement { get; set; }
    }
}
