/*
 * Exposes a settable flag for whether an item comes from a directory.
 */
namespace Dorlavex.Sync.Client.DataItems
{
    public interface IHasIsFromDirectory
    {
        bool IsFromDirectory { get; set; }
    }
}
