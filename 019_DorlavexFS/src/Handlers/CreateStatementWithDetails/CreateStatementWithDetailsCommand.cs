/*
 * Carries a statement to create together with the group names that become its detail rows, and
 * passes the statement and both dimension-name lists unchanged to the base command.
 */
using Dorlavex.FS.Models;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.CreateStatementWithDetails
{
	public class CreateStatementWithDetailsCommand : CreateStatementCommand
	{
		public CreateStatementWithDetailsCommand(Statement statement, IEnumerable<string> groupNames, IEnumerable<string> databaseDimensionNames, IEnumerable<string> childDimensionNamesOfAccount) : base(statement, databaseDimensionNames, childDimensionNamesOfAccount)
		{
			GroupNames = groupNames;
		}

		public IEnumerable<string> GroupNames { get; set; }
	}
}
