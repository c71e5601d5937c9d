/*
 * Request body that carries the new name for a statement rename.
 */
namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Renaming
{
    public class RenameStatementRequest
    {
        public string NewStatementName { get; set; }
    }
}
