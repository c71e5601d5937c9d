/*
 * Parses "name.index.psv" file names: "orders.3.psv" gives "orders" and 3. int.Parse throws on a
 * non-numeric index.
 */
namespace Dorlavex.Master.Contexts.Item.Storage.Utilities
{
    internal class PartFileNameUtilities
    {
        internal static string GetItemName(string partFileName)
        {
            return partFileName.Split('.')[0];
        }

        internal static int GetPartIndex(string partFileName)
        {
            return int.Parse(partFileName.Split('.')[1]);
        }
    }
}
