/*
 * Holds a licence: its name and key, seat counts per licence type, feature flags, creation time
 * and creator.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Dorlavex.Cloud.Models
{
	public class Licence
	{
		public Licence() { }

		public int? CreatedByID { get; set; }

		public DateTime CreatedOn { get; set; }

		public int ID { get; set; }

		public bool LicenceBudgetingAndForecasting { get; set; }

		public int LicenceCount { get; set; }

		/// <summary>
		/// Both Newtonsoft and System.Text.Json map this property to the JSON key licenceCrmCount,
		/// so either serializer reads and writes the same name.
		/// </summary>
		[JsonProperty("licenceCrmCount")]
		[JsonPropertyName("licenceCrmCount")]
		public int? LicenceCRMCount { get; set; }

		public bool LicenceFinancialStatements { get; set; }

		public string LicenceKey { get; set; }

		[Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
		public string LicenceName { get; set; }

		public int? LicenceRebatesCount { get; set; }

		public int? LicenceViewerCount { get; set; }
	}
}
