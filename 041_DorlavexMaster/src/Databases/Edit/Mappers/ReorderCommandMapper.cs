namespace Dorlavex.Master.Databases.Edit.Mappers
{
    /// <summary>
    /// Holds no members; any mapping for reorder commands lives elsewhere.
    /// </summary>
    public static class ReorderCommandMapper
    {
    }
}
