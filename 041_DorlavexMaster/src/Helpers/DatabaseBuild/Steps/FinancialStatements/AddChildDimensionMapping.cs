using System;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddChildDimensionMapping' command handler is responsible for adding a mapping for a chlid dimension. Usually this is an additional dimension from the integration source that should be kept in analytics.<br />
    /// The underlying command, <see cref="AddChildDimensionCommand" />, has the properties necessary for creating the mapping.
    /// </para>
    /// </summary>
    internal class AddChildDimensionMapping : ICommandHandler<AddChildDimensionCommand>
    {
        /// <summary>
        /// Builds a non-link Dimension mapping pointing at the child dimension by LinkID and
        /// GlobalId. Column comes straight from ColumnIndex, so -1 would be stored as given.
        /// </summary>
        public void Handle(AddChildDimensionCommand command)
        {
            var sourceDataType = 1;
            
            Mapping mapping = new Mapping { Column = command.ColumnIndex, IsLinkField = false, IsTransformedColumn = false, DateFormatCode = null, DataItem = command.DataItem, Name = command.ColumnName, GlobalId = command.GlobalId, Type = "Dimension", LinkID = command.LinkID, SourceDataType = sourceDataType };

            command.DataItem.mappings.Add(mapping);
        }
    }
}
