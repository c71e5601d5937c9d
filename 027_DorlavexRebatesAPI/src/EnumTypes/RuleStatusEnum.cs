namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// A rule's IsActive flag as clients see it.
    /// </summary>
    public enum RuleStatusEnum
    {
        Active,
        Inactive
    }

    public static class RuleStatusEnumExtensions
    {
        public static RuleStatusEnum FromBool(this bool isActive) =>
            isActive ? RuleStatusEnum.Active : RuleStatusEnum.Inactive;

        /// <summary>
        /// Only Active gives true; a missing status counts as inactive.
        /// </summary>
        public static bool ToBool(this RuleStatusEnum? status) =>
            status == RuleStatusEnum.Active;
    }
}
