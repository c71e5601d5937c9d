namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// The kind of source database element an RBTMapping row points at.
    /// </summary>
    public enum MappingType
    {
        Branch,
        Scalar,
        Stream
    }
}
