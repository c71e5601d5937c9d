/*
 * Folder sharing target. Its nullable ID becomes 0 in ApiFavourite.PopulateSharing.
 */
namespace Dorlavex.Models.API
{
    public class ApiSharedFolder
    {
        public int? ID { get; set; }
        public string Name { get; set; }
    }
}
