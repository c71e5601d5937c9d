/*
 * Copies the id, name and source name of a data item into an immutable model.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.ViewModels
{
	public class MissingDataItemViewModel
	{
		public MissingDataItemViewModel(DataItems dataItem)
		{
			id = dataItem.id;
			name = dataItem.name;
			sourceName = dataItem.sourceName;
		}

		public int id { get; }
		public string name { get; }
		public string sourceName { get; }
	}
}
