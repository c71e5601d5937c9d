/*
 * Cron expressions that fire at quarter-hour and half-hour marks each hour.
 */
namespace Dorlavex.Constants
{
    public static class CustomCron
    {
        public static string EveryFifteenMinutes = "0,15,30,45 * * * *";
        public static string HalfHourly = "0,30 * * * *";
    }
}
