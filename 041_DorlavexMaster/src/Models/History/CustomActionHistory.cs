using System;

namespace Dorlavex.Master.Models.History
{
    /// <summary>
    /// One saved version of a custom action's code, with who saved it, when and why.
    /// </summary>
    public class CustomActionHistory
    {
        public int ID { get; set; }

        public int CustomActionID { get; set; }

        public string Code { get; set; }

        public string Username { get; set; }

        public int UserID { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
