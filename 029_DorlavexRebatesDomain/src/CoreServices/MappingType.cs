namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// The kind of source database element looked up by name: a dimension (Branch), a measure
    /// (Scalar) or a stream.
    /// </summary>
    public enum MappingType
    {
        Branch,
        Scalar,
        Stream
    }
}
