/*
 * Maps period types between the master CustomPeriodType entity and the Web API PeriodType,
 * including their child moments through MomentMapper. Master-to-API first copies properties, then
 * derives a date range and the sorted names of linked solutions. When a sync context was supplied,
 * it also checks whether the named sync item exists. Moments are added only when includes asks for
 * customPeriods. API-to-master copies properties through the base class and converts any moments
 * supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Dorlavex.Sync.Client;
using Shared.Extensions;

namespace Dorlavex.Models.Mappers
{
    public class PeriodTypeMapper : WebApiToMasterMapper<WebApi.PeriodType, Master.CustomPeriodType>
    {
        private DorlavexSync SyncContext;

        public PeriodTypeMapper(DorlavexSync syncContext = null)
        {
            SyncContext = syncContext;
        }

        public override WebApi.PeriodType MasterToWebApi(Master.CustomPeriodType masterModel, List<string> includes = null)
        {
            var output = MasterToWebApi(masterModel);
            // The include name is matched case-insensitively, so "CustomPeriods" also triggers
            // loading the moments.
            if (includes != null && includes.Contains("customPeriods", StringComparer.OrdinalIgnoreCase))
            {
                var momentMapper = new MomentMapper();
                output.Moments = momentMapper.MasterToWebApiMany(masterModel.CustomPeriods).ToList();
            }

            return output;
        }

        public override Master.CustomPeriodType WebApiToMaster(WebApi.PeriodType apiModel, List<string> properties = null)
        {
            var output = new Master.CustomPeriodType();
            CopyWebApiPropertiesToMaster(apiModel, output, properties);

            // A null or empty Moments list leaves the entity's CustomPeriods as it was
            // constructed.
            if (apiModel.Moments != null && apiModel.Moments.Count > 0)
            {
                var momentMapper = new MomentMapper();
                output.CustomPeriods = momentMapper.WebApiToMasterMany(apiModel.Moments).ToList();
            }

            return output;
        }

        private WebApi.PeriodType MasterToWebApi(Master.CustomPeriodType masterModel)
        {
            var output = new WebApi.PeriodType();

            output.CopyProperties(masterModel);

            // Min and Max throw on an empty sequence, so the range is only set when periods exist.
            // For example, periods 1 Jan–31 Mar and 1 Apr–30 Jun give MinDate 1 Jan and MaxDate 30
            // Jun.
            if (masterModel.CustomPeriods.Count > 0)
            {
                output.MinDate = masterModel.CustomPeriods.Min(p => p.StartAt);
                output.MaxDate = masterModel.CustomPeriods.Max(p => p.EndAt);
            }

            // ModifiedOn is overwritten with the current UTC time, replacing any value copied from
            // the entity.
            output.ModifiedOn = DateTime.UtcNow;

            output.LinkedSolutionNames = masterModel.Solutions.OrderBy(s => s.Name).Select(s => s.Name).ToList();

            // if there is a syncItemName in the database then we need to see if it exists
            if (!string.IsNullOrWhiteSpace(masterModel.SyncItemName) && SyncContext != null)
            {
                // A new connection is opened from the sync context's connection string and
                // disposed as soon as the check returns.
                using (var conn = new System.Data.SqlClient.SqlConnection(SyncContext.Database.Connection.ConnectionString))
                {
                    output.SyncItemIsAvailable = Dorlavex.Sync.Client.Utilities.IsSyncItemAvailable(conn, masterModel.SyncSourceName, masterModel.SyncItemName);
                }
            }

            return output;
        }
    }
}
