namespace Dorlavex.Database.Metadata
{
	/// <summary>
	/// The codes held in the Format column of Branch, CategoryType and QuantaCategoryHeader. The
	/// build writes each property's <see cref="Property.DataType"/> there as its integer value, so
	/// the codes are that enum's numbers.
	/// </summary>
	public enum FormatTypes
	{
		Text = 1,
		Number = 2,
		Date = 3,
		Boolean = 4,
		DateTime = 5,
		Paragraph = 6
	}
}
