/*
 * Describes one measure as a JSON record of its calculation, format, name, title, position, build
 * and global identifiers; FunctionID is kept out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace Dorlavex.Master.Models.Project
{
    public class Measure : ITitledDesignElement
    {
	    [JsonProperty("buildID")]
	    public int BuildID { get; set; }

		[JsonProperty("calculation")]
        public string Calculation { get; set; }

		[JsonProperty("format")]
        public string Format { get; set; }

		[JsonIgnore]
		public int FunctionID { get; set; }

		[JsonProperty("globalId")]
        public Guid? GlobalID { get; set; }

		[JsonProperty("id")]
		public int ID { get; set; }

		/// <summary>
		/// True only for a non-null Calculation starting with a caret, e.g. "^Sales" gives true,
		/// while "Sum" or null give false; having no setter, it is written to JSON but never read
		/// back.
		/// </summary>
		[JsonProperty("isPassThrough")]
		public bool IsPassThrough => Calculation != null && Calculation.StartsWith("^");

		[JsonProperty("isScalar")]
        public bool IsScalar { get; set; }

		[JsonProperty("name")]
        public string Name { get; set; }

		[JsonProperty("position")]
		public int Position { get; set; }

		[JsonProperty("title")]
        public string Title { get; set; }
    }
}
