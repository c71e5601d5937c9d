/*
 * Records a report by GUID together with its name and stored path.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Models.Master
{
    public class SqlReport
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
