/*
 * Marker attribute with no members, allowed once per class and not inherited.
 */
namespace Dunet;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public sealed class UnionAttribute : Attribute;
