/*
 * Serializable description of a measure: its identity and source, plus the display settings used
 * to format its values, such as currency symbol, decimals, rounding, scaling, percentage and
 * thousands separator.
 */
using System;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Measure
	{
		public string CurrencySymbol { get; set; }
		public int DecimalPlaces { get; set; }
		public string Format { get; set; }
		public int ID { get; set; }
		public Guid? GlobalID { get; set; }
		public bool IsFormatted { get; set; }
		public bool IsPercentage { get; set; }
		public bool IsScalar { get; set; }
		public string Name { get; set; }
		public int RoundingDigits { get; set; }
		public int ScalingDigits { get; set; }
		public bool SeparateThousands { get; set; }
		public string Source { get; set; }
	}
}
