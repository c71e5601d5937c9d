/*
 * Holds one include or exclude entry, as dimension and entity text, for the audit snapshot.
 */
namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditRestriction
{
    public string Dimension { get; set; }
    public string Entity { get; set; }
}
