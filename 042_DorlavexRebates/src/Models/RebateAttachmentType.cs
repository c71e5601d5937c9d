namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTMasterAttachment.AttachmentType: a note is a comment, a file an attachment
    /// (the audit and the rebates data repositories read the same numbers).
    /// </summary>
    public static class RebateAttachmentType
    {
        public const int Comment = 1;
        public const int Attachment = 2;
    }
}
