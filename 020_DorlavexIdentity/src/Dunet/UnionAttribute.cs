using System;

namespace Dunet
{
    // Make this attribute available to consumers so that they can use the same
    // `Dunet.UnionAttribute` attribute, allowing them to benefit from the
    // source generator even if the assembly containing the attribute is not
    // also being processed by the generator.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class UnionAttribute : Attribute { }
}
