using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    ///  Indicates what version of C# extension features are used by code within a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Applies once per module, is not inherited, and keeps the version number given here.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
