/*
 * User preferences exposed read-only: notification flags, mobile, name, language, time zone,
 * splash and CRM agenda settings. Email and Phone, inherited from IUserCommunication, stay
 * settable.
 */
using System;

namespace Dorlavex.Master.Models.Users
{
    public interface IUserManagedSettings : IUserCommunication
    {
        bool CRMEmailNotifications { get; }

        bool NotifyBuildFailures { get; }

        bool NotifySyncFailures { get; }

        string Mobile { get; }

        string Name { get; }

        string Language { get; }

        string Timezone { get; }

        TimeSpan? CRMEmailMyAgenda { get; }

        DateTime? CRMAgendaNextRun { get; }

        bool ShowSplash { get; }
    }
}
