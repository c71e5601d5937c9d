/*
 * Entity for a Setting row; a row with no organisation and no user is a global setting.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Setting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? OrganisationID { get; set; }
        public int? UserID { get; set; }
        public string Value { get; set; }
    }
}
