/*
 * Carries a statement to be created together with two name sequences, the database's dimension
 * names and the account's child dimension names, through the
 * ICreateStatementCommandWithValidationDependencies contract.
 */
using Dorlavex.FS.Models;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers
{
    public class CreateStatementCommand : ICreateStatementCommandWithValidationDependencies
    {
        /// <summary>
        /// The sequences are stored as given, so a lazy sequence is enumerated only when a later
        /// reader uses it.
        /// </summary>
        public CreateStatementCommand(Statement statement, IEnumerable<string> databaseDimensionNames, IEnumerable<string> childDimensionNamesOfAccount)
        {
            DatabaseDimensionNames = databaseDimensionNames;
            Statement = statement;
            ChildDimensionNamesOfAccount = childDimensionNamesOfAccount;
        }

        public IEnumerable<string> ChildDimensionNamesOfAccount { get; set; }
        public IEnumerable<string> DatabaseDimensionNames { get; set; }
        public Statement Statement { get; set; }
    }
}
