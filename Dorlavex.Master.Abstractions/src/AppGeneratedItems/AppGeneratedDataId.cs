using Vogen;

namespace Dorlavex.Master.Abstractions.AppGeneratedItems
{
    /// <summary>
    /// The ID of a set of data the application generates (e.g. a grouping) for an app-generated item.
    /// </summary>
    [ValueObject(typeof(int))]
    public partial struct AppGeneratedDataId
    {
    }
}
