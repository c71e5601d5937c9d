/*
 * Merges cells on one row. If the start cell already belongs to a merged area, the start moves to
 * that area's first column, so the new merge takes in the old one.
 */
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class MergeCells : ICommandHandler<MergeCellsCommand>
	{
		public void Handle(MergeCellsCommand command)
		{
			var fromRange = command.CurrentSheet[command.StartRowIndex, command.StartColumnIndex];
			if (fromRange.MergeArea != null)
			{
				command.StartColumnIndex = fromRange.MergeArea.FirstColumn();
				command.StartRowIndex = fromRange.MergeArea.FirstRow();
			}

			command.CurrentSheet[command.EndRowIndex, command.StartColumnIndex, command.EndRowIndex, command.EndColumnIndex].Merge();
		}
	}
}
