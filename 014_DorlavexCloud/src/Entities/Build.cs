using System;

namespace Dorlavex.Cloud.Entities
{
    public class Build
    {
        // #################################
        // ### DO NOT EDIT BY HAND
        // ### START OF GENERATED BLOCK
        // #################################

        public int ID { get; set; }

        public int DatabaseID { get; set; }

        public bool HasError { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int Time { get; set; }

        public int Size { get; set; }

        public string Error { get; set; }

        public bool HasDataWarnings { get; set; }

        public DateTime? FirstStreamMaxDate { get; set; }
        public virtual Database Database { get; set; }
        // #################################
        // ### END OF GENERATED BLOCK
        // #################################
    }
}
