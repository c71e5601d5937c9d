namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// A rule's IsProRata flag together with its seasonal calendar: a pro rata rule is seasonal
    /// when it has a calendar and linear when it has none.
    /// </summary>
    public enum ProRataTypeEnum
    {
        None,
        Linear,
        Seasonal
    }

    public static class ProRataTypeEnumExtensions
    {
        public static ProRataTypeEnum FromIsProRataAndSeasonalId(this bool isProRata, int? seasonalCalendarId)
        {
            if (!isProRata)
            {
                return ProRataTypeEnum.None;
            }

            return seasonalCalendarId.HasValue ? ProRataTypeEnum.Seasonal : ProRataTypeEnum.Linear;
        }

        /// <summary>
        /// Linear and Seasonal are pro rata; None or a missing value are not.
        /// </summary>
        public static bool ToBool(this ProRataTypeEnum? proRata) =>
            proRata is ProRataTypeEnum.Linear or ProRataTypeEnum.Seasonal;
    }
}
