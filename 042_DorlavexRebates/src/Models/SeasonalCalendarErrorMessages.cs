namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Validation message codes of seasonal calendars (the web client translates them).
    /// </summary>
    public static class SeasonalCalendarErrorMessages
    {
        public const string CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES = "CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES";
        public const string CANNOT_DELETE_OR_UPDATE_SEASONAL_CALENDAR_HAS_POSTED_TRANSACTIONS = "CANNOT_DELETE_OR_UPDATE_SEASONAL_CALENDAR_HAS_POSTED_TRANSACTIONS";
    }
}
