/*
 * Holds the text of one rule comment for the audit snapshot.
 */
namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditComment
{
    public string Note { get; set; }
}
