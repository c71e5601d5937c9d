/*
 * Holds the inputs for one child mapping. ColumnIndex is the position of the column in the sync
 * item, and LinkID and GlobalId come from the created child dimension.
 */
using System;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class AddChildDimensionCommand
    {
        public int ColumnIndex { get; set; }
        public string ColumnName { get; set; }
        public DataItems DataItem { get; set; }
        public int LinkID { get; set; }
        public Guid? GlobalId { get; set; }
    }
}
