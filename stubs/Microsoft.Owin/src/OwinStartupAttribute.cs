// Stand-in for Microsoft.Owin.OwinStartupAttribute: names an assembly's OWIN start-up class.
using System;

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType)
            : this(string.Empty, startupType, string.Empty)
        {
        }

        public OwinStartupAttribute(string friendlyName, Type startupType, string methodName)
        {
            FriendlyName = friendlyName;
            StartupType = startupType;
            MethodName = methodName;
        }

        public string FriendlyName { get; }

        public Type StartupType { get; }

        public string MethodName { get; }
    }
}
