/*
 * Holds one group's ID and description for the audit snapshot.
 */
namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditGroup
{
    public string Description { get; set; }
    public int ID { get; set; }
}
