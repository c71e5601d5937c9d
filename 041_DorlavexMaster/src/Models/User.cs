/*
 * Holds a user account's login, licence, contact and notification data, and lets a second user
 * take over for localisation or querying. When a localisation user is assigned, Language and
 * Timezone come from it, and TimeZoneInfo is derived from the resolved timezone, defaulting to
 * UTC, and then cached. LocaliseAsUser and QueryAsUser fall back to this user when unassigned, and
 * their setters are internal.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Models.Users;
using Dorlavex.SharedModels;
using Shared.Models;
using Dorlavex.Branding;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Shared;

namespace Dorlavex.Master.Models
{
	public class User : IUserModel, IUserCommunication, IUserIdentifier, IIdentifiable, ILicencedUser, IUserManagedSettings, IAppUser, IHasLanguage, Shared.DateTimeProvider.IHasTimeZoneInfo
	{
		private string _language;
		/// <summary>
		/// When non-null, Language and Timezone read from this user instead of the local fields.
		/// </summary>
		private User _localisationUser;
		private User _queryUser;
		private string _timezone;
		/// <summary>
		/// Filled by the first TimeZoneInfo read and never cleared here, so later Timezone or
		/// localisation-user changes do not reach it.
		/// </summary>
		private TimeZoneInfo _timeZoneInfo;
		public DateTime? CRMAgendaNextRun { get; set; }
		public TimeSpan? CRMEmailMyAgenda { get; set; }
		public bool CRMEmailNotifications { get; set; }
		public bool CRMLicence { get; set; }
		public string CRMRestriction { get; set; }
		public string Email { get; set; }
		public int FailedLoginAttempts { get; set; }
		public DateTime? NextLoginAttempt { get; set; }
		public string Group { get; set; }
		public Guid GlobalID { get; set; }
		public int? HomeDashboardID { get; set; }
		public int ID { get; set; }
		public bool IsAdministrator { get; set; }
		public bool IsLDAPAuthenticated { get; set; }
		public bool IsSSOAuthenticated { get; set; }
		public bool IsLocked { get; set; }
		public bool IsTemplate { get; set; }

		public string Language
		{
			set => _language = value;
			// The setter always writes the local field, yet while a localisation user is set the
			// getter reads that user's Language, which may itself forward again.
			get => _localisationUser == null ? _language : _localisationUser.Language;
		}

		public DateTime? LastLogin { get; set; }
		public DateTime? LastPasswordChange { get; set; }

		[JsonIgnore]
		public User LocaliseAsUser
		{
			// Never null: with no assigned user it returns this, so callers need no null check.
			get => _localisationUser == null ? this : _localisationUser;
			internal set => _localisationUser = value;
		}

		public string Mobile { get; set; }
		public DateTime ModifiedOn { get; set; }
		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		public string Name { get; set; }
		public bool NotifyBuildFailures { get; set; }
		public bool NotifySyncFailures { get; set; }
		public string Password { get; set; }
		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		public string DorlavexLicence { get; set; }
		public string Phone { get; set; }
		public int? ProfileID { get; set; }

		[JsonIgnore]
		public User QueryAsUser
		{
			get => _queryUser == null ? this : _queryUser;
			internal set => _queryUser = value;
		}

		public bool RebatesLicence { get; set; }
		public bool ShowSplash { get; set; }
		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Team { get; set; }
		public string Territory { get; set; }

		public string Timezone
		{
			set => _timezone = value;
			// Follows the same forwarding rule as Language.
			get => _localisationUser == null ? _timezone : _localisationUser.Timezone;
		}

		public TimeZoneInfo TimeZoneInfo
		{
			get
			{
				if (_timeZoneInfo != null)
				{
					return _timeZoneInfo;
				}
				_timeZoneInfo = Utilities.TimeZoneInfoFromIanaZoneID(TimezoneOrDefault);
				return _timeZoneInfo;
			}
		}

		/// <summary>
		/// Null, empty or whitespace gives "UTC"; "Europe/Paris" is returned unchanged.
		/// </summary>
		public string TimezoneOrDefault => string.IsNullOrWhiteSpace(Timezone) ? "UTC" : Timezone;
		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Username { get; set; }
	}
}
