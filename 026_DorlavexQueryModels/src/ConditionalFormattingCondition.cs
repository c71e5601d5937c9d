namespace Dorlavex.QueryModels
{
    /// <summary>
    /// The comparison a conditional formatting rule makes; written by name in the rule's Condition
    /// attribute.
    /// </summary>
    public enum ConditionalFormattingCondition
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
    }
}
