/*
 * Exposes a settable flag for whether data starts with a header row.
 */
namespace Dorlavex.Sync.Client.DataItems
{
    public interface IHasHasHeaderRow
    {
        bool HasHeaderRow { get; set; }
    }
}
