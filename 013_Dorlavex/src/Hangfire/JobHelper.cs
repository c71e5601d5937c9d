/*
 * Lists the tenants that background jobs should run for, and reports a job's current Hangfire
 * state. In cloud mode it reads subdomains from the Organisation table, filtered by lock, disable,
 * freeze and deletion flags and by an optional configured region. It then resolves each subdomain
 * to its connection strings through Cloudy. On premises it returns a single organisation built
 * from the default connection string provider. Schedulers pass each organisation's Subdomain on to
 * the jobs they enqueue. State lookups go through the current Hangfire storage and return null
 * when no job data exists.
 */
using Hangfire;
using Hangfire.States;
using Hangfire.Storage;
using Dorlavex.Models.Master;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Hangfire
{
    public class JobHelper : IJobHelper
    {
        /// <summary>
        /// Carries the connection strings a job needs for one tenant; the on-premises instance
        /// leaves Subdomain and SqlServerId null.
        /// </summary>
        public class HangfireOrganisation
        {
            public int? SqlServerId { get; set; }
            public string CrmConnectionString { get; set; }
            public string MasterConnectionString { get; set; }
            public string RebatesConnectionString { get; set; }
            public string Subdomain { get; set; }
            public string SyncConnectionString { get; set; }
        }

        /// <summary>
        /// Hangfire state names as strings, for comparing against JobData.State.
        /// </summary>
        public static class JobStates
        {
            public const string DELETED = "Deleted";
            public const string ENQUEUED = "Enqueued";
            public const string FAILED = "Failed";
            public const string PROCESSING = "Processing";
            public const string SCHEDULED = "Scheduled";
            public const string SUCCEEDED = "Succeeded";
        }

        /// <summary>
        /// The exclusion flags only affect cloud mode; on premises the result holds exactly one
        /// organisation.
        /// </summary>
        public List<HangfireOrganisation> GetHangfireOrganisations(bool excludeLockedOrgs = true, bool excludeDisabledOrgs = true, bool excludeFrozenOrgs = true)
        {
            var organisations = new List<HangfireOrganisation>();

            if (Cloudy.Is)
            {
                var subdomains = GetSubdomains(excludeLockedOrgs, excludeDisabledOrgs, excludeFrozenOrgs);

                // Subdomains that Cloudy cannot resolve come back null and are dropped, so one
                // unknown tenant does not abort the list.
                organisations.AddRange(subdomains
                    .Select(GetCloudOrganisation)
                    .Where(organisation => organisation != null));
            }
            else
            {
                organisations.Add(GetOnPremOrganisation());
            }

            return organisations;
        }

        private IEnumerable<string> GetSubdomains(bool excludeLockedOrgs, bool excludeDisabledOrgs, bool excludeFrozenOrgs)
        {
            // Read before the connection opens, so a non-numeric setting throws before any
            // database work.
            var dorlavexRegionId = GetDorlavexRegionID();
            using (var connection = Cloudy.GetSqlConnection())
            {
                // With all three flags true and DorlavexRegionID set to 3, the final text is:
                // select [Subdomain] from [Organisation] where [IsLocked] = 0 and [IsDisabled] = 0
                // and [IsFrozen] = 0 and [RegionID] = 3 and [IsDeleted] = 0.
                var selectStatement = "select [Subdomain] from [Organisation]";

                var whereConditions = new List<string>();
                if (excludeLockedOrgs)
                {
                    whereConditions.Add("[IsLocked] = 0");
                }

                if (excludeDisabledOrgs)
                {
                    whereConditions.Add("[IsDisabled] = 0");
                }

                if (excludeFrozenOrgs)
                {
                    whereConditions.Add("[IsFrozen] = 0");
                }

                // With DorlavexRegionID set, only this region's tenants are listed. Unset or empty
                // means every region.
                if (dorlavexRegionId != null)
                {
                    whereConditions.Add($"[RegionID] = {dorlavexRegionId}");
                }

                // Deleted organisations are excluded whatever the flags, so the where clause is
                // never empty.
                whereConditions.Add("[IsDeleted] = 0");

                if (whereConditions.Any())
                {
                    selectStatement += $" where {string.Join(" and ", whereConditions.ToArray())}";
                }

                return connection.List<string>(selectStatement);
            }
        }

        /// <summary>
        /// Single-tenant form of GetHangfireOrganisations: on premises the subdomain is ignored,
        /// and in cloud mode an unknown subdomain yields null, with no lock, disable or freeze
        /// filtering.
        /// </summary>
        public HangfireOrganisation GetHangfireOrganisation(string subdomain)
        {
            if (!Cloudy.Is)
            {
                return GetOnPremOrganisation();
            }

            return GetCloudOrganisation(subdomain);
        }

        private static HangfireOrganisation GetCloudOrganisation(string subdomain)
        {
            var organisation = Cloudy.GetOrganisation(subdomain, true);

            if (organisation == null)
            {
                return null;
            }

            return new HangfireOrganisation
            {
                Subdomain = organisation.Subdomain,
                MasterConnectionString = organisation.MasterConnectionString,
                SyncConnectionString = organisation.SyncConnectionString,
                CrmConnectionString = organisation.CRMConnectionString,
                RebatesConnectionString = organisation.RebatesConnectionString,
                SqlServerId = organisation.SqlServerID
            };
        }

        private static HangfireOrganisation GetOnPremOrganisation()
        {
            var connectionStringProvider = AppContext.CreateDefaultConnectionStringProvider(isCloud: false, subdomain: null);

            return new HangfireOrganisation
            {
                MasterConnectionString = connectionStringProvider.MasterConnectionString,
                SyncConnectionString = connectionStringProvider.SyncConnectionString,
                CrmConnectionString = connectionStringProvider.CRMConnectionString,
                RebatesConnectionString = connectionStringProvider.RebatesConnectionString
            };
        }

        /// <summary>
        /// Returns null when the storage has no data for the ID, otherwise a state name such as
        /// Succeeded.
        /// </summary>
        public string GetJobStatus(string jobID)
        {
            return GetJobData(jobID)?.State;
        }

        /// <summary>
        /// True only for the three states where the job is still waiting or running; a null ID or
        /// an unknown job counts as not active.
        /// </summary>
        public bool IsJobEnqueuedProcessingOrScheduled(string jobID)
        {
            if (jobID == null)
            {
                return false;
            }

            JobData job = GetJobData(jobID);

            if (job != null)
            {
                return new List<string>() { "Enqueued", "Processing", "Scheduled" }.Contains(job.State);
            }

            return false;
        }

        /// <summary>
        /// Opens a connection from the globally configured JobStorage.Current on each call, so
        /// Hangfire storage must be set up before any status method is used.
        /// </summary>
        private JobData GetJobData(string jobID)
        {
            return JobStorage.Current
                            .GetConnection()
                            .GetJobData(jobID);
        }

        /// <summary>
        /// A missing or empty setting yields null; any other value must parse as an int, or
        /// int.Parse throws a FormatException.
        /// </summary>
        private int? GetDorlavexRegionID()
        {
            var dorlavexRegionId = ConfigurationManager.AppSettings["DorlavexRegionID"];

            if (string.IsNullOrEmpty(dorlavexRegionId))
            {
                return null;
            }

            return int.Parse(dorlavexRegionId);
        }
    }
}
