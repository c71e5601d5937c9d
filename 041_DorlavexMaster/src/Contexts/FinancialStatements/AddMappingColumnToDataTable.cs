/*
 * Adds an empty column named Mapping to the command's data table unless the SQL columns of the
 * sync item given by ItemID already include one.
 */
using System.Data;
using System.Linq;
using Dorlavex.Master.Contexts.Item;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public class AddMappingColumnToDataTable : ICommandHandler<AddMappingColumnCommand>
    {
        public void Handle(AddMappingColumnCommand command)
        {
            // The name match is exact and case-sensitive, so an existing column called mapping
            // still leads to the add.
            if (!command.ItemContext.GetSQLColumns(command.ItemID).Any(c => c == "Mapping"))
            {
                var dataColumn = new DataColumn
                {
                    ColumnName = "Mapping"
                };

                command.DataTable.Columns.Add(dataColumn);
            }
        }
    }
    public class AddMappingColumnCommand
    {
        public DataTable DataTable { get; set; }
        public IItemContext ItemContext { get; set; }
        public int ItemID { get; set; }
    }
}
