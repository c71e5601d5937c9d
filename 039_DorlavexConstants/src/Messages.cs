/*
 * Validation message keys returned as codes rather than prose. Most values equal their names, and
 * those with a colon carry placeholders that string.Format fills.
 */
namespace Dorlavex.Constants
{
    public static class Messages
    {
        public const string CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES = "CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES";
        /// <summary>
        /// With string.Format, CANNOT_BE_GREATER_THAN and 100 give "CANNOT_BE_GREATER_THAN:100".
        /// </summary>
        public const string CANNOT_BE_GREATER_THAN = "CANNOT_BE_GREATER_THAN:{0}";
        public const string CANNOT_BE_UPDATED = "CANNOT_BE_UPDATED";
        public const string ENTITY_REQUIRED_WHEN_DIMENSION_SET = "ENTITY_REQUIRED_WHEN_DIMENSION_SET";
        public const string INVALID_EMAIL = "INVALID_EMAIL";
        public const string SCHEDULE_CONTAINS_A_LOOP = "SCHEDULE_CONTAINS_A_LOOP";
        public const string INVALID_MODEL = "INVALID_MODEL";
        public const string INVALID_USERNAME_PASSWORD = "INVALID_USERNAME_PASSWORD";
        public const string INVALID_VALUE = "INVALID_VALUE";
        public const string INVALID_VALUE_FORMATTABLE = "INVALID_VALUE:{0}";
        public const string LDAP_AUTHENTICATION_NOT_CONFIGURED = "LDAP_AUTHENTICATION_NOT_CONFIGURED";
        /// <summary>
        /// Uses index 1, so string.Format needs at least two arguments and shows only the second,
        /// e.g. ("Name", 50) gives "MAX_LENGTH:50".
        /// </summary>
        public const string MAX_LENGTH = "MAX_LENGTH:{1}";
        public const string MISSING_REQUEST_BODY = "MISSING_REQUEST_BODY";
        public const string MUST_BE_AFTER = "MUST_BE_AFTER:{0}";
        public const string MUST_BE_ALPHANUMERIC_WITH_NO_SPACES = "MUST_BE_ALPHANUMERIC_WITH_NO_SPACES";
        /// <summary>
        /// Indexes 1 and 2 are shown and index 0 is not, so ("Age", 1, 10) formats to
        /// "MUST_BE_BETWEEN:1:10".
        /// </summary>
        public const string MUST_BE_BETWEEN = "MUST_BE_BETWEEN:{1}:{2}";
        public const string MUST_BE_GREATER_THAN = "MUST_BE_GREATER_THAN:{0}";
        public const string MUST_BE_NUMERIC = "MUST_BE_NUMERIC";
        public const string MUST_NOT_BE_NEGATIVE = "MUST_NOT_BE_NEGATIVE";
        public const string NOT_FOUND = "NOT_FOUND";
        public const string NOT_UNIQUE = "NOT_UNIQUE";
        /// <summary>
        /// Unlike its neighbours, the value differs from the name, so comparisons must use the
        /// value text.
        /// </summary>
        public const string RESERVED_WORD = "MustNotBeAReservedWord";
        public const string NOT_UNIQUE_FORMATTABLE = "NOT_UNIQUE:{0}";
        public const string NOT_GLOBALLY_UNIQUE = "NOT_GLOBALLY_UNIQUE";
        public const string PERCENTAGE_MUST_BE_BETWEEN = "PERCENTAGE_MUST_BE_BETWEEN";
        public const string READ_ONLY = "READ_ONLY";
        public const string REQUIRED_PROPERTY = "REQUIRED_PROPERTY";
        public const string SUM_OF_VALUES_MUST_BE_EQUAL_TO = "SUM_OF_VALUES_MUST_BE_EQUAL_TO:{0}";
        public const string USER_DOES_NOT_HAVE_CORRECT_LICENCE_TYPE = "USER_DOES_NOT_HAVE_CORRECT_LICENCE_TYPE";
        public const string USER_NOT_FOUND = "USER_NOT_FOUND";
        /// <summary>
        /// Shares the "MAX_LENGTH:" prefix with MAX_LENGTH but uses the named placeholder
        /// {MaxLength} instead of a numeric index.
        /// </summary>
        public const string VALIDATED_MAX_LENGTH = "MAX_LENGTH:{MaxLength}";
        public const string MUST_BE_ONE_OF = "MUST_BE_ONE_OF:{0}";
    }
}
