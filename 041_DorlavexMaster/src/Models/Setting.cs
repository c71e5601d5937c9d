/*
 * Keeps a named string setting, optionally tied to a database and a user, with salt, encryption
 * flag and audit fields, plus two read-only views of Value.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using Shared;
using System;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Master.Helpers.Settings;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Models
{
	public class Setting : ISetting
	{
		public int? DatabaseID { get; set; }
		public int ID { get; set; }
		public bool IsEncrypted { get; set; }
		public DateTime ModifiedOn { get; set; }
		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Name { get; set; }
		[MaxLength(36, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Salt { get; set; }
		[JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
		public int? UserID { get; set; }
		public string Value { get; set; }

		/// <summary>
		/// Null and empty count as no value, but a lone space still counts as one.
		/// </summary>
		public bool HasValue
		{
			get { return !string.IsNullOrEmpty(Value); }
		}

		[JsonIgnore]
		public Maybe<int> AsPositiveIntegerOrNone
		{
			// "12" gives 12, but "0", "-3", "abc" and null give None; this view is left out of
			// JSON.
			get { return Int32.TryParse(Value, out var parsed) && parsed > 0 ? parsed : Maybe<int>.None; }
		}

		[MaxLength(450, ErrorMessage = "MAX_LENGTH:{1}")]
		public string ChangedBy { get; set; }
		[MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Comment { get; set; }
	}
}
