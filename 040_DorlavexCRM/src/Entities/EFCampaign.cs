/*
 * Maps a row of the Campaign table by property name; OwnerID may be null, while every row must
 * hold creator and modifier IDs.
 */
using System;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Campaign] table.
    /// </summary>
    public class EFCampaign
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? OwnerID { get; set; }
        public int CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
