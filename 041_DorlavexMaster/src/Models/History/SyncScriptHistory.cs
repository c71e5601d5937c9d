using System;

namespace Dorlavex.Master.Models.History
{
    /// <summary>
    /// One saved version of a sync script's SQL, with who saved it, when and why.
    /// </summary>
    public class SyncScriptHistory
    {
        public int ID { get; set; }

        public int ScriptID { get; set; }

        public string SQL { get; set; }

        public string Username { get; set; }

        public int UserID { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
