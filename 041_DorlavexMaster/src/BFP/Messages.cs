/*
 * Budget validation message keys. Each constant holds its own identifier through nameof, so the
 * stored value equals the constant's name text. Renaming a constant therefore also changes its
 * string value, and anything that matches on the old text stops matching.
 */
namespace Dorlavex.Master.BFP
{
    public static class Messages
    {
        /// <summary>
        /// For example, this value is the string A_STREAM_WITH_THIS_BUDGET_NAME_ALREADY_EXISTS,
        /// exactly as the identifier reads.
        /// </summary>
        public const string A_STREAM_WITH_THIS_BUDGET_NAME_ALREADY_EXISTS = nameof(A_STREAM_WITH_THIS_BUDGET_NAME_ALREADY_EXISTS);

        /// <summary>
        /// Paired with the next key, these cover both directions of one rule: a custom period type
        /// name must not be given when the period type is anything but BudgetPeriodType.Custom, and
        /// must be given when it is Custom.
        /// </summary>
        public const string CUSTOM_PERIOD_TYPE_NAME_CANNOT_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_NOT_CUSTOM = nameof(CUSTOM_PERIOD_TYPE_NAME_CANNOT_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_NOT_CUSTOM);

        public const string CUSTOM_PERIOD_TYPE_NAME_MUST_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_CUSTOM = nameof(CUSTOM_PERIOD_TYPE_NAME_MUST_BE_PROVIDED_WHEN_PERIOD_TYPE_IS_CUSTOM);

        public const string DATABASE_HAS_NOT_BEEN_BUILT_OR_IS_UNAVAILABLE = nameof(DATABASE_HAS_NOT_BEEN_BUILT_OR_IS_UNAVAILABLE);

        public const string DIMENSION_NAMES_MUST_BE_UNIQUE = nameof(DIMENSION_NAMES_MUST_BE_UNIQUE);

        public const string DIMENSIONS_AND_MEASURES_SHARING_THE_SAME_NAME_IS_CURRENTLY_NOT_SUPPORTED = nameof(DIMENSIONS_AND_MEASURES_SHARING_THE_SAME_NAME_IS_CURRENTLY_NOT_SUPPORTED);

        /// <summary>
        /// Unlike the other keys, this one states an exact count: the latest project must have one
        /// date field, no fewer and no more.
        /// </summary>
        public const string LATEST_PROJECT_MUST_HAVE_EXACTLY_ONE_DATEFIELD = nameof(LATEST_PROJECT_MUST_HAVE_EXACTLY_ONE_DATEFIELD);

        public const string MEASURE_NAMES_MUST_BE_UNIQUE = nameof(MEASURE_NAMES_MUST_BE_UNIQUE);

        public const string NO_DESIGNER_PROJECT_CAN_BE_FOUND_FOR_THIS_DATABASE = nameof(NO_DESIGNER_PROJECT_CAN_BE_FOUND_FOR_THIS_DATABASE);

        public const string NOMINATED_PERIOD_TYPE_IS_NOT_ENABLED_IN_THE_LATEST_PROJECT_VERSION = nameof(NOMINATED_PERIOD_TYPE_IS_NOT_ENABLED_IN_THE_LATEST_PROJECT_VERSION);

        public const string ONE_OR_MORE_DIMENSIONS_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION = nameof(ONE_OR_MORE_DIMENSIONS_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION);

        public const string ONE_OR_MORE_MEASURES_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION = nameof(ONE_OR_MORE_MEASURES_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION);

        public const string PERIOD_TYPE_IS_NOT_PROVIDED_OR_IS_INVALID = nameof(PERIOD_TYPE_IS_NOT_PROVIDED_OR_IS_INVALID);

        public const string STREAM_NAME_IS_RESERVED = nameof(STREAM_NAME_IS_RESERVED);

        public const string STREAM_IS_NOT_A_BUDGET_STREAM = nameof(STREAM_IS_NOT_A_BUDGET_STREAM);
    }
}
