/*
 * Counterpart of PreviewDimension for a sub-dimension: a name plus two property lists that start
 * empty and are filled in place.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class PreviewSubDimension
	{
		public PreviewSubDimension(string subDimensionName)
		{
			SubDimensionName = subDimensionName;
		}

		public List<PreviewProperty> Properties { get; } = new List<PreviewProperty>();
		public List<PreviewProperty> PropertiesList { get; } = new List<PreviewProperty>();
		public string SubDimensionName { get; set; }
	}
}
