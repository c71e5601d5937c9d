/*
 * Carries the statement that CreateNewStatement reads to decide how it is created.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Actions
{
	public class CreateNewStatementCommand
	{
		public Statement Statement { get; set; }
	}
}
