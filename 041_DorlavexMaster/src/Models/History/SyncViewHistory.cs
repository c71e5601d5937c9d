using System;

namespace Dorlavex.Master.Models.History
{
    /// <summary>
    /// One saved version of a sync view's SQL (the view is an item, so SyncViewID is an item ID), with who saved it, when and why.
    /// </summary>
    public class SyncViewHistory
    {
        public int ID { get; set; }

        public int SyncViewID { get; set; }

        public string SQL { get; set; }

        public string Username { get; set; }

        public int UserID { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
