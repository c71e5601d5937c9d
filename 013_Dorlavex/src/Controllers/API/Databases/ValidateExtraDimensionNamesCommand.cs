/*
 * Input for ValidateExtraDimensionNames. New columns in DataTable and new names in
 * RenamedDimensions are checked against ExistingDatabaseDimensionNames, and names listed in
 * ExistingColumnNames are skipped.
 */
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Controllers.API.Databases
{
    public class ValidateExtraDimensionNamesCommand
    {
        public DataTable DataTable { get; set; }
        public IReadOnlyCollection<string> ExistingColumnNames { get; set; }
        public IEnumerable<string> ExistingDatabaseDimensionNames { get; set; }
        public IReadOnlyCollection<UpdateDimensionNameValues> RenamedDimensions { get; set; }
    }
}
