/*
 * Plain data holder describing a sync item and its source by IDs and names, plus three flags, with
 * no behaviour or validation.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.SyncModels
{
    public class SyncItem
    {
        public int ItemID { get; set; }
        public int SourceID { get; set; }
        public string SourceName { get; set; }
        public string ItemName { get; set; }
        public string ObjectName { get; set; }
        public bool IsExisty { get; set; }
        public bool IsSelectable { get; set; }
        public bool IsView { get; set; }
    }
}
