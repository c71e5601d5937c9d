/*
 * Holds one attachment's file name and note for a rule audit snapshot.
 */
namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditAttachment
{
    public string AttachmentFilename { get; set; }
    public string Note { get; set; }
}
