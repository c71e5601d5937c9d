using Dorlavex.Master.Entities;
using System.Linq;

namespace Dorlavex.Master.Extensions.Entities;

/// <summary>
/// Emptiness ignores any child folders; only dashboards and favourites count.
/// </summary>
internal static class FolderExtensions
{
    /// <summary>
    /// Returns true if the folder contains no <c>Dashboards</c> and no <c>Favourites</c>.
    /// </summary>
    /// <param name="folder">Folder to test.</param>
    /// <returns>True if the folder is empty.</returns>
    public static bool IsEmpty(this Folder folder)
    {
        // Both collections must be loaded or loadable, since a null collection throws here.
        return !folder.Dashboards.Any() && !folder.Favourites.Any();
    }
}
