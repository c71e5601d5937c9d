/*
 * Defines an empty sealed attribute type, internal to this assembly, carrying no data.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute {}
}
