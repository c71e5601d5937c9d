/*
 * Validates an organisation against the SQL server chosen for it and returns messages keyed by the
 * offending property name; an empty list means no problem was found. A missing server produces one
 * message and skips the other checks. Otherwise the regions are compared and each named database
 * is looked up on the server.
 */
using System.Collections.Generic;
using CQS = Shared.CQS;
using SQL = Shared.Sql.Sql;
using Shared.Validation;
using Dorlavex.Cloud.Constants;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    /// <summary>
    /// Handler for building a collection of messages regarding SQL Server data around databases 
    /// </summary>
    internal class GenerateMessagesRegardingSQLServer : CQS.IQueryHandler<GenerateMessagesRegardingSQLServerQuery, List<Message>>
    {
        /// <summary>
        /// Organisation must be set whenever SqlServer is not null, since its fields are read
        /// without a null check.
        /// </summary>
        public List<Message> Handle(GenerateMessagesRegardingSQLServerQuery query)
        {
            var messages = new List<Message>();

            if (query.SqlServer == null)
            {
                // The key is the model's SqlServerID property name, so the message attaches to
                // that field.
                messages.Add(new Message(nameof(Models.Organisation.SqlServerID), CloudMessages.SERVER_NOT_FOUND));
            }
            else
            {
                // An organisation without a region is never flagged; for example organisation
                // region 2 and server region 3 add one message, and a missing master database
                // would add a second.
                if (query.Organisation.RegionID.HasValue && query.Organisation.RegionID != query.SqlServer.RegionID)
                {
                    messages.Add(new Message(nameof(query.Organisation.RegionID), CloudMessages.ORGANISATION_REGION_DOES_NOT_MATCH_SERVER_REGION));
                }

                // Blank database names are skipped rather than reported, so an organisation whose
                // names are still to be generated passes; each non-blank name is checked through
                // the connection string the server builds for "master".
                if (!System.String.IsNullOrWhiteSpace(query.Organisation.MasterDatabase))
                {
                    if (!Shared.Sql.Database.Exists(connectionString: query.SqlServer.ConnectionString("master"), databaseName: query.Organisation.MasterDatabase))
                    {
                        messages.Add(new Message(nameof(Models.Organisation.MasterDatabase), CloudMessages.DATABASE_DOES_NOT_EXIST));
                    }
                }

                if (!System.String.IsNullOrWhiteSpace(query.Organisation.CRMDatabase))
                {
                    if (!Shared.Sql.Database.Exists(connectionString: query.SqlServer.ConnectionString("master"), databaseName: query.Organisation.CRMDatabase))
                    {
                        messages.Add(new Message(nameof(Models.Organisation.CRMDatabase), CloudMessages.DATABASE_DOES_NOT_EXIST));
                    }
                }

                if (!System.String.IsNullOrWhiteSpace(query.Organisation.SyncDatabase))
                {
                    if (!Shared.Sql.Database.Exists(connectionString: query.SqlServer.ConnectionString("master"), databaseName: query.Organisation.SyncDatabase))
                    {
                        messages.Add(new Message(nameof(Models.Organisation.SyncDatabase), CloudMessages.DATABASE_DOES_NOT_EXIST));
                    }
                }

                if (!System.String.IsNullOrWhiteSpace(query.Organisation.RebatesDatabase))
                {
                    if (!Shared.Sql.Database.Exists(connectionString: query.SqlServer.ConnectionString("master"), databaseName: query.Organisation.RebatesDatabase))
                    {
                        messages.Add(new Message(nameof(Models.Organisation.RebatesDatabase), CloudMessages.DATABASE_DOES_NOT_EXIST));
                    }
                }
            }

            return messages;
        }
    }
}
