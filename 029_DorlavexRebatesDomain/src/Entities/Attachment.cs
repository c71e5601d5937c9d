/*
 * Holds one file attached to a rebate: its bytes, its name and description, who added it and when,
 * and the RebateID it belongs to.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities
{
    public class Attachment
    {
        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public byte[] Data { get; set; }

        public string Description { get; set; }

        public string FileName { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public int RebateID { get; set; }
    }
}
