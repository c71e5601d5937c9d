/*
 * Layout update command; both properties are settable, and its handler reads only StatementLayout.
 */
using System.Web;
using AutoMapper;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class UpdateStatementLayoutCommand : IStatementLayoutMutationCommand
    {
        /// <inheritdoc />
        public Models.StatementLayout StatementLayout { get; set; }
        public int DatabaseID { get; set; }
    }
}
