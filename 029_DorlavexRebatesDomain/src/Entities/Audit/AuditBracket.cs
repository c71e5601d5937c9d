/*
 * Holds one rule bracket's from and to bounds, as strings, with its fixed amount and percentage.
 */
namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditBracket
{
    public decimal FixedAmount{ get; set; }
    public decimal Percentage{ get; set; }
    public string ValueFrom{ get; set; }
    public string ValueTo{ get; set; }
}
