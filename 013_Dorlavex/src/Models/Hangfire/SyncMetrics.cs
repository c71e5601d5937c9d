/*
 * Reports a sync attempt to the health-check metrics service. SendHealthCheckMetric returns at
 * once unless the system setting enables health checks. Otherwise it builds a request carrying the
 * licence name and one metric, then hands it with the configured service URL to the health-check
 * sender. The metric's detail holds the attempt's string properties converted to numbers and
 * serialised as indented JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Hangfire;
using static Dorlavex.InternalAnalytics.Logs.SyncAttempt;

using Dorlavex.Master.Repositories;

namespace Dorlavex.Models.Hangfire
{
	public class SyncMetrics
		: Dorlavex.Hangfire.Base
	{
		public static void SendHealthCheckMetric(
			ISystemSettingRepository systemSettings,
			Dorlavex.Master.Contexts.ILicenceSettingContext licenceSettings,
			SyncAttemptStructure properties
		)
		{
			if (!systemSettings.Send_Health_Check) return;

			var metricServiceUrl = systemSettings.Service_URL;
			var metrics = CreateMetricsRequest(licenceSettings.Licence_Name, properties);
			Dorlavex.Hangfire.HealthCheck.SendMetric(metrics, metricServiceUrl);
		}

		private static MetricsRequestModel CreateMetricsRequest(string licenceName, SyncAttemptStructure properties)
		{
			var moment = DateTime.UtcNow;

			// Every count is parsed with int.Parse and the duration with double.Parse, so a
			// missing or non-numeric property throws out of this method and no metric is sent.
			// Only the source size may be empty, becoming null; otherwise it is rounded to three
			// decimals, so "12.34567" becomes 12.346.
			MetricsRequestModel request = new MetricsRequestModel
			{
				LicenceName = licenceName,
				Metrics = new List<MetricModel>
				{
					new MetricModel
					{
						// Each request describes exactly one attempt, so the count is fixed at 1.
						Count = 1,
						Group = null,
						Name = "Sync Attempt",
						Detail = JsonConvert.SerializeObject(new {
							SourceName		= properties.SourceName,
							ClientName		= properties.ClientName,
							ClientVersion	= properties.ClientVersion,
							Status			= properties.Status,
							Duration_ms		= double.Parse(properties.TotalTime_ms),
							SourceSize_MB 	= !string.IsNullOrEmpty(properties.TotalSizeOfSourceFiles_MB)
								? (double?) Math.Round(double.Parse(properties.TotalSizeOfSourceFiles_MB), 3)
								: null,

							#region Source information

							TotalSourceItemCount				 = int.Parse(properties.SourceTotalItemCount),
							SourceSplitViewCount				 = int.Parse(properties.SourceSplitViewCount),
							SourceBudgetItemCount				 = int.Parse(properties.SourceBudgetItemCount),
							SourceSnapshotCount				  	 = int.Parse(properties.SourceSnapshotCount),
							SourceIncrementalCount				 = int.Parse(properties.SourceIncrementalCount),
							SourceIncrementalProcessTypeCounts   = StringToDictionary(properties.SourceIncrementalProcessTypeCounts),
							SourceViewCount						 = int.Parse(properties.SourceViewCount),

							#endregion

							#region Item processing results

							AttemptedItemCount					 = int.Parse(properties.AttemptedItemCount),
							SuccessItemCount					 = int.Parse(properties.SuccessItemCount),
							WarningItemCount					 = int.Parse(properties.WarningItemCount),
							FailedItemCount						 = int.Parse(properties.FailedItemCount),

							#endregion

							#region File patch information

							AttemptedItemsPartCount				 = int.Parse(properties.AttemptedItemsPartCount),
							NewPartCount				  		 = int.Parse(properties.NewPartCount),
							PatchedPartCount					 = int.Parse(properties.PatchedPartCount),
							ReplacedPartCount					 = int.Parse(properties.ReplacedPartCount),
							FailedPatchCount					 = int.Parse(properties.FailedPatchCount)

							#endregion
						}, Formatting.Indented),
						Moment = moment,
						Product = "Dorlavex",
						OrgUserID = int.Parse(properties.UserId)
					}
				}
			};

			return request;
		}

		/// <summary>
		/// Expects a JSON object mapping names to integer counts; for example, {"A":2,"B":5} gives
		/// two entries. A non-integer value makes the deserialisation throw.
		/// </summary>
		private static IDictionary<string, int> StringToDictionary(string dictionaryString)
		{
			return JsonConvert.DeserializeObject<IDictionary<string, int>>(dictionaryString);
		}
	}
}
