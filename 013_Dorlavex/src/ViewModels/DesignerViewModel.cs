/*
 * Reports whether a database design is valid, together with its missing data items, missing
 * mappings and unmapped dimensions.
 */
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ViewModels
{
	public class DesignerViewModel
	{
		public DatabaseViewModel Database { get; set; }
		public bool IsValidDesign { get; set; }

		public IEnumerable<MissingDataItemViewModel> MissingDataItems
		{
			get => _missingDataItems.AsReadOnly();
			// The setter copies the sequence into a new list, so later changes to the caller's
			// source don't show through. The getter hands out a read-only wrapper.
			set => _missingDataItems = value.ToList();
		}

		public IEnumerable<string> MissingMappings
		{
			get => _missingMappings.AsReadOnly();
			set => _missingMappings = value.ToList();
		}

		public IEnumerable<string> UnmappedDimensions
		{
			get => _unmappedDimensions.AsReadOnly();
			set => _unmappedDimensions = value.ToList();
		}

		private List<MissingDataItemViewModel> _missingDataItems;
		private List<string> _missingMappings;
		private List<string> _unmappedDimensions;
	}
}
