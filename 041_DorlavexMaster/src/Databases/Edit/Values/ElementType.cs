using Vogen;
using Dorlavex.Constants;

namespace Dorlavex.Master.Databases.Edit.Values
{
    /// <summary>
    /// The kind of design element an edit command acts on, as named by the request's "elementType" key.
    /// </summary>
    [ValueObject(typeof(string))]
    [Instance("Dimension", EditDatabaseConstants.ElementType.DIMENSION)]
    [Instance("Stream", EditDatabaseConstants.ElementType.STREAM)]
    [Instance("Property", EditDatabaseConstants.ElementType.PROPERTY)]
    [Instance("Measure", EditDatabaseConstants.ElementType.MEASURE)]
    public readonly partial struct ElementType
    {
    }
}
