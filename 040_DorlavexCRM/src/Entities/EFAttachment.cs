using System;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Attachment] table: a file held inline, attached to an activity.
    /// </summary>
    public class EFAttachment
    {
        public int ID { get; set; }
        public int ActivityID { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public byte[] Data { get; set; }
        public int CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
