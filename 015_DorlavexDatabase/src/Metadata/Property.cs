/*
 * Describes a dimension property and maps several type descriptions onto its DataType: a type name
 * in the constructor, a numeric format code, or a SQL column type. It also shortens long paragraph
 * values for display, using the shared maximum length.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Shared;
using Shared.Extensions;
using Shared.Sql;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Property
	{
		public Property() { }
		public Property(string name, string type, int id)
		{
			Name = name;
			if (!string.IsNullOrEmpty(type))
			{
				// Names match regardless of case and unknown names become Text, so "NUMBER" gives
				// Number while "money" gives Text.
				switch (type.ToLower())
				{
					case "null":
						Type = DataType.Null;
						break;
					case "text":
						Type = DataType.Text;
						break;
					case "number":
						Type = DataType.Number;
						break;
					case "date":
						Type = DataType.Date;
						break;
					case "datetime":
						Type = DataType.DateTime;
						break;
					case "boolean":
						Type = DataType.Boolean;
						break;
					case "paragraph":
						Type = DataType.Paragraph;
						break;
					default:
						Type = DataType.Text;
						break;
				}
			}
			else
			{
				// A null or empty type name also defaults to Text.
				Type = DataType.Text;
			}

			ID = id;
		}

		public string Format { get; set; }
		public int ID { get; set; }
		public Guid? GlobalID { get; set; }
		public bool IsHidden { get; set; }
		public Links Links { get; set; }
		public string Name { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// Written to JSON as the enum name instead of its number.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public DataType Type { get; set; }

		public static string TruncateAndFormatParagraphProperty(string value)
		{
			// Null, empty and whitespace-only values are returned unchanged.
			if (string.IsNullOrWhiteSpace(value)) return value;

			if (value.Length <= Shared.Constants.MaxParagraphDisplayLength) return value;

			// An ellipsis is appended only when the value is longer than the limit.
			return $"{TruncateParagraphProperty(value)}...";
		}

		public static string TruncateParagraphProperty(string value)
		{
			return value.Truncate(Shared.Constants.MaxParagraphDisplayLength);
		}

		/// <summary>
		/// Any code not listed falls back to Text, as does the Text code itself.
		/// </summary>
		public static DataType TypeFromFormat(int format)
		{
			switch (format)
			{
				case (int)FormatTypes.Number:
					return DataType.Number;
				case (int)FormatTypes.Date:
					return DataType.Date;
				case (int)FormatTypes.Boolean:
					return DataType.Boolean;
				case (int)FormatTypes.DateTime:
					return DataType.DateTime;
				case (int)FormatTypes.Paragraph:
					return DataType.Paragraph;
				case (int)FormatTypes.Text:
				default:
					return DataType.Text;
			}
		}

		/// <summary>
		/// Unlike TypeFromFormat there is no fallback: any column type not listed throws. None of
		/// the listed types map to Date or Paragraph.
		/// </summary>
		public static DataType TypeFromSqlColumnType(ColumnType sqlColumnType)
		{
			switch (sqlColumnType)
			{
				case ColumnType.AnsiText:
				case ColumnType.NText:
				case ColumnType.TinyText:
					return DataType.Text;
				case ColumnType.Bit:
					return DataType.Boolean;
				case ColumnType.DateTime:
				case ColumnType.DateTimeOffset:
				case ColumnType.SmallDateTime:
					return DataType.DateTime;
				case ColumnType.Float:
				case ColumnType.Int:
				case ColumnType.Money:
				case ColumnType.SmallInt:
					return DataType.Number;
				default:
					throw new ArgumentOutOfRangeException(nameof(sqlColumnType));
			}
		}

		/// <summary>
		/// Null is the enum's zero value, so a Property built with the parameterless constructor
		/// starts with type Null.
		/// </summary>
		public enum DataType
		{
			Null,
			Text,
			Number,
			Date,
			Boolean,
			DateTime,
			Paragraph,
			// The names the database designs (projects) give their columns' formats.
			String,
			Int,
			Integer,
			Decimal,
			Bool,
			Text255,
			Description,
		}
	}
}
