namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// How retrospective regrading is applied; stored by name in RBTBracketHeader.RetrospectiveType.
    /// Off and AllTransactions are the rule settings the domain validates, Static and Rolling the
    /// ones RuleBuilder picks, None and Full the names older rules were saved with, and
    /// Retrospective and Prospective the labels written on calculated transactions.
    /// </summary>
    public enum RetrospectiveType
    {
        Off,
        AllTransactions,
        Static,
        Rolling,
        None,
        Full,
        Retrospective,
        Prospective
    }
}
