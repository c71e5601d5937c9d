/*
 * Defines an internal attribute, allowed once per module, whose constructor stores its single
 * integer argument unchanged in a readonly Version field.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int e)
        {
            this.Version = e;
        }
    }
}
