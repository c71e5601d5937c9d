/*
 * Holds three process flag status strings: Ready, Pending and Terminal.
 */
namespace Dorlavex.Constants.Sync
{
    public static class ProcessFlagStatus
    {
        public const string READY = "Ready";
        public const string PENDING = "Pending";
        public const string TERMINAL = "Terminal";
    }
}
