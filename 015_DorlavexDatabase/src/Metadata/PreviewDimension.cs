/*
 * Holds a dimension name for preview with two property lists and its sub-dimensions. Each list is
 * created empty and has no setter, so callers fill it in place.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class PreviewDimension
	{
		public PreviewDimension(string dimensionName)
		{
			DimensionName = dimensionName;
		}

		public string DimensionName { get; set; }
		public List<PreviewProperty> Properties { get; } = new List<PreviewProperty>();
		public List<PreviewProperty> PropertiesList { get; } = new List<PreviewProperty>();
		public List<PreviewSubDimension> SubDimensions { get; } = new List<PreviewSubDimension>();
	}
}
