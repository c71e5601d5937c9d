/*
 * Groups the string keys used to look up connection strings, and the application names for the
 * Hangfire and SignalR connections, so every caller shares one spelling of each key.
 */
namespace Dorlavex.App
{
    public static class ConnectionStringContants
    {
        public static class ApplicationNames
        {
            public const string HANGFIRE = "Dorlavex_Hangfire";
            public const string SIGNALR = "Dorlavex_SignalR";
        }

        public static class ConnectionKeys
        {
            public const string CRM = "DorlavexCRM";
            public const string HANGFIRE = "Hangfire";
            public const string MASTER = "DorlavexMaster";
            public const string REBATES = "DorlavexRebates";
            public const string SIGNALR = "SignalR";
            public const string SYNC = "DorlavexSync";
        }
    }
}
