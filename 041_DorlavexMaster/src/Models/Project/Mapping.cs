using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.FluentSql.Expression;
using System;

namespace Dorlavex.Master.Models.Project
{
	/// <summary>
	/// Maps a item (dataitem, dimension or measure) to a wide open column in the dwstone.
	/// </summary>
	public class Mapping : ILockable
	{
		[JsonProperty("column")]
		public int Column { get; set; }

		[JsonIgnore]
		public DataItems DataItem { get; set; }

		[JsonProperty("dateFormatCode")]
		public int? DateFormatCode { get; set; }

		[JsonProperty("isLinkField")]
		public bool IsLinkField { get; set; }

		[JsonProperty("isTransformedColumn")]
		public bool IsTransformedColumn { get; set; }

		[JsonProperty("linkID")]
		public int LinkID { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("globalid")]
        public Guid? GlobalId { get; set; }

		[JsonProperty("sourceDataType")]
		public int SourceDataType { get; set; }

		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("isLocked")]
		public bool IsLocked { get; set; }

		/// <summary>
		/// Calls Value on the result without checking it, so a Name that Identifier.Create rejects
		/// makes this getter throw.
		/// </summary>
		[JsonIgnore]
		public Identifier Identifier => Identifier.Create(Name).Value;

		/// <summary>
		/// Clone the Mapping to a <see cref="Property"/>.
		/// </summary>
		/// <param name="property">
		/// The <see cref="Property"/> you wish to clone this <see cref="Mapping"/> to.
		/// </param>
		public void CloneTo(Property property)
		{
			// A detached mapping cannot be cloned, because the copy has to be registered on the
			// same data item as the original.
			if (DataItem == null)
			{
				throw new InvalidOperationException();
			}

			// The copy always becomes a non-link Property mapping pointing at the target property
			// by ID and GlobalID, whatever this mapping's own Type and LinkID were.
			var mapping = new Mapping
			{
				Column = Column,
				DateFormatCode = DateFormatCode,
				SourceDataType = SourceDataType,
				IsTransformedColumn = IsTransformedColumn,
				LinkID = property.ID,
				Name = Name,
				GlobalId = property.GlobalID,
				IsLinkField = false,
				Type = "Property",
				DataItem = DataItem,
				IsLocked = IsLocked,
			};

			// The copy is added to both sides so that the property and the data item each see it
			// without re-linking.
			property.Mappings.Add(mapping);
			DataItem.mappings.Add(mapping);
		}
	}
}
