/*
 * Entity for one file attached to a master header, holding its bytes with a file name, display
 * name, type code, note, adder and date added.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTMasterAttachment
    {
        public int ID { get; set; }

        public int MasterHeaderID { get; set; }

        public int AttachmentType { get; set; }

        public DateTime DateAdded { get; set; }

        public string AddedBy { get; set; }
        public string Note { get; set; }
        public byte[] Attachment { get; set; }

        public string AttachmentName { get; set; }

        public string Name { get; set; }

        public virtual RBTMasterHeader RBTMasterHeader { get; set; }
    }
}
