/*
 * Sends new connector-run output to the hub group for this subdomain and run, tagged with the run
 * ID and the current UTC time.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Hubs;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connector;
using Dorlavex.Master.Abstractions.HubNotifications;

namespace Dorlavex.ETL.Interfacing
{
    internal class ConnectorRunInfoStation : IConnectorRunInfoStation
    {
        public ConnectorRunInfoStation(Maybe<Subdomain> subdomain)
        {
            Subdomain = subdomain;
        }

        private Maybe<Subdomain> Subdomain { get; }

        #region Implementation of IConnectorRunInfoStation

        public void BroadcastNewOutput(int runID, string output)
        {
            // With an empty Maybe, GetValueOrDefault passes the type's default to the group-name
            // builder instead of throwing.
            var groupName = HubUtilities.GetConnectorRunGroupName(Subdomain.GetValueOrDefault(), runID);
            var message = new ConnectorRunNewOutputNotification
                          {
                              NewOutput = output,
                              RunID = runID,
                              Moment = DateTimeOffset.UtcNow
                          };

            HubNotification<ConnectorRunHub>.Send(message, groupName);
        }

        #endregion Implementation of IConnectorRunInfoStation
    }
}
