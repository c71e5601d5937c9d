namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// The kind of row in RBTMasterAttachment: a comment (text only) or a file attachment.
    /// </summary>
    public enum AttachmentType
    {
        Comment = 1,
        Attachment = 2
    }
}
