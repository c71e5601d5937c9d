/*
 * Describes one named, typed parameter of an export: required flag, lookup, value, optional order
 * and title.
 */
namespace Dorlavex.Models.Master
{
    using System;
    
    public partial class Parameter
    {
        public Parameter()
        {
        }
    
        public int ID { get; set; }
        public int ExportID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsRequired { get; set; }
        public string Lookup { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Sequence is nullable, so a parameter may have no order set.
        /// </summary>
        public Nullable<int> Sequence { get; set; }
        public string Title { get; set; }

        public virtual Export Export { get; set; }
    }
}
