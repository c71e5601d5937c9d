/*
 * Names administration areas; only working days is defined.
 */
namespace Dorlavex.Constants
{
    public static class AdministrationAreas
    {
        public const string WORKING_DAYS = "WorkingDays";
    }
}
