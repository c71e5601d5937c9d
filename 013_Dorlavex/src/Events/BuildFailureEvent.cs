/*
 * Carries the details of a failed database build across the event bus: which database and
 * subdomain, the kind of build request, when the failure happened and the error text. The
 * notification handler treats Moment as UTC and uses BuildRequestType to decide whether to send
 * email.
 */
using System;
using Dorlavex.Master.Constants;
using Shared.EventBus;

namespace Dorlavex.Events
{
    public class BuildFailureEvent : IEvent
    {
        public BuildFailureEvent()
        {
        }

        public BuildFailureEvent(string subdomain, int databaseID, string databaseTitle, DatabaseBuildRequestType buildRequestType, DateTime moment, string error)
        {
            DatabaseID = databaseID;
            DatabaseTitle = databaseTitle;
            Error = error;
            BuildRequestType = buildRequestType;
            Moment = moment;
            Subdomain = subdomain;
        }

        public DatabaseBuildRequestType BuildRequestType { get; set; }
        public int DatabaseID { get; set; }
        public string DatabaseTitle { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Read as UTC by BuildFailureNotificationEmail.GenerateData, which converts it with
        /// ConvertTimeFromUtc.
        /// </summary>
        public DateTime Moment { get; set; }
        public string Subdomain { get; set; }
    }
}
