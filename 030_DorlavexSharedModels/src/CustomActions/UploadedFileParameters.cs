/*
 * Options for ISyncItemsAPI.SyncUploadedFile, where a header row is assumed by default.
 */
namespace Dorlavex.SharedModels.CustomActions
{
    public class UploadedFileParameters
    {
        public string ItemPath { get; set; }
        
        public bool HasHeaderRow { get; set; } = true;
    }
}
