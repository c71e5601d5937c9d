/*
 * Names the source and target databases for cloning, plus the dimension GlobalIDs in the target
 * that cloned Category and Classification statements point to.
 */
using System;

namespace Dorlavex.FS.StatementStructure.CloningStatements
{
	public class CloneStatementsCommand
    {
        public int DatabaseIDToCloneStatementsFrom { get; set; }
        public int DatabaseIDToCloneStatementsTo { get; set; }
        public Guid CategoryDimensionGlobalIdDatabaseTo { get; set; }
        public Guid ClassificationDimensionGlobalIdDatabaseTo { get; set; }
    }
}
