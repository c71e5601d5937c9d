/*
 * Builds the account-level health check request. The query object carries the IsMT flag and three
 * settings sources. The handler copies licence usage counts, licence limits, configuration flags
 * and the application version into a new AccountRequestModel. It then stamps the licence name
 * through PrepareHealthCheckRequest and adds SQL Server details from the master context, so the
 * returned model is complete and needs no further preparation by the caller.
 */
using System;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Infrastructure;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Shared.CQS;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.RequestModels
{

	/// <summary>
	/// Handle reads from all three context members, so each must be set before the query is
	/// handled; IsMT defaults to false when left unset.
	/// </summary>
	internal class CreateAccountRequestModelQuery : IQuery<AccountRequestModel>
	{
		internal bool IsMT { get; set; }
		internal IMasterContext MasterContext { get; set; }
		internal ILicenceSettingContext LicenceSettings { get; set; }
		internal ISystemSettingRepository SystemSettings { get; set; }
	}

	internal class CreateAccountRequestModel : IQueryHandler<CreateAccountRequestModelQuery, AccountRequestModel>
	{
		/// <summary>
		/// Every count and flag is read from the settings sources at the moment Handle runs, so the
		/// model is a snapshot taken at that point.
		/// </summary>
		public AccountRequestModel Handle(CreateAccountRequestModelQuery query)
		{
			var request = new AccountRequestModel
			{
				UsedCRMLicences = query.LicenceSettings.GetUsedCRMLicencesCount(),
				UsedFullLicences = query.LicenceSettings.GetUsedFullLicencesCount(),
				UsedRebatesLicences = query.LicenceSettings.GetUsedRebatesLicencesCount(),
				UsedViewerLicences = query.LicenceSettings.GetUsedViewerLicencesCount(),

				LicenceCount = query.LicenceSettings.Licence_Count,
				LicenceKey = query.LicenceSettings.Licence_Key,
				LicenceBudgetingAndForecasting = query.LicenceSettings.Licence_Budgeting_And_Forecasting,
				LicenceFinancialStatements = query.LicenceSettings.Licence_Financial_Statements,
				LicenceViewerCount = query.LicenceSettings.Licence_Viewer_Count,
				LicenceCRMCount = query.LicenceSettings.Licence_CRM_Count,
				LicenceRebatesCount = query.LicenceSettings.Licence_Rebates_Count,
				Version = ApplicationVersionInformation.ApplicationVersion,
				HasSyncScripts = query.MasterContext.HasSyncScripts,
				IsCRMConfigured = query.LicenceSettings.IsCRMEnabled,
				IsLDAPConfigured = query.SystemSettings.IsLDAPConfigured,
				IsMT = query.IsMT,
				IsRebatesConfigured = query.LicenceSettings.IsRebatesEnabled
			};
			// Runs after the initializer so the licence name lands on the finished model;
			// PrepareRequest takes the model through its IAccountSpecific interface.
			new PrepareHealthCheckRequest(query.LicenceSettings).PrepareRequest(request);
			PopulateSQLServerInformation(request, query.MasterContext, query.IsMT);

			return request;
		}

		/// <summary>
		/// Version and edition are copied for every request; server and instance names are copied
		/// only when isMT is true, and otherwise keep the model's default values.
		/// </summary>
		private static void PopulateSQLServerInformation(AccountRequestModel accountRequest, IMasterContext masterContext, bool isMT)
		{
			var sqlServerDetails = masterContext.MasterSQLServerNameAndVersion;
			accountRequest.SQLServerVersion = sqlServerDetails.Version;
			accountRequest.SQLServerEdition = sqlServerDetails.Edition;

			if (isMT)
			{
				accountRequest.SQLServerInstanceName = sqlServerDetails.InstanceName;
				accountRequest.SQLServerName = sqlServerDetails.ServerName;
			}
		}
		
	}
}
