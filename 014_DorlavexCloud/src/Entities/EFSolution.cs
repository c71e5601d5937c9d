/*
 * Entity for a stored solution; CloudEntitiesModel maps it onto the Solution table rather than a
 * table named after the class.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class EFSolution
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Json { get; set; }
        public int? ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
