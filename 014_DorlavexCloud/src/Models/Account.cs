/*
 * Holds an account record: licence counts and usage, CRM, LDAP and rebates flags, SQL Server
 * connection details, and created, modified and deleted timestamps. Data-annotation attributes cap
 * string lengths, and each length failure carries a code plus the limit. The {1} in a StringLength
 * or MaxLength message is replaced by the maximum, so an over-long CRMID yields "MAX_LENGTH:20".
 */
using Newtonsoft.Json;
using Shared.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Account : IIdentifiable
	{
		public Account() { }

		/// <summary>
		/// Sets only LicenceName, so ID is 0 and every nullable count stays null until assigned.
		/// </summary>
		public Account(string licenceName)
		{
			LicenceName = licenceName;
		}

		[StringLength(20, ErrorMessage = "MAX_LENGTH:{1}")]
		public string CRMID { get; set; }

		[StringLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string DebtorID { get; set; }

		public bool HasSyncScripts { get; set; }

		public int ID { get; set; }

		public bool? IsCRMConfigured { get; set; }

		public bool? IsLDAPConfigured { get; set; }

		public bool IsMT { get; set; }

		public bool? IsRebatesConfigured { get; set; }

		public int LicenceCount { get; set; }

		public int? LicenceCRMCount { get; set; }

		public bool LicenceFinancialStatements { get; set; }

		[StringLength(500, ErrorMessage = "MAX_LENGTH:{1}")]
		public string LicenceKey { get; set; }

		/// <summary>
		/// The only required property here: null or empty fails with REQUIRED_PROPERTY, and 251
		/// characters fails with MAX_LENGTH:250.
		/// </summary>
		[Required(ErrorMessage = "REQUIRED_PROPERTY"), StringLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
		public string LicenceName { get; set; }

		public int? LicenceRebatesCount { get; set; }

		public int? LicenceViewerCount { get; set; }

		public int? OrganisationID { get; set; }

		[StringLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string SQLServerEdition { get; set; }

		[StringLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
		public string SQLServerInstanceName { get; set; }

		[StringLength(500, ErrorMessage = "MAX_LENGTH:{1}")]
		public string SQLServerName { get; set; }

		[StringLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string SQLServerVersion { get; set; }

		public int? UsedCRMLicences { get; set; }

		public int? UsedFullLicences { get; set; }

		public int? UsedRebatesLicences { get; set; }

		public int? UsedViewerLicences { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Version { get; set; }

		public DateTime? CreatedOn { get; set; }
		public DateTime? ModifiedOn { get; set; }
		public DateTime? DeletedOn { get; set; }
	}
}
