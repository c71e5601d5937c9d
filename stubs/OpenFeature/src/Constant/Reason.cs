// Stand-in for OpenFeature.Constant.Reason: why a flag evaluated to its value.
namespace OpenFeature.Constant
{
    public static class Reason
    {
        public const string Default = "DEFAULT";

        public const string Static = "STATIC";

        public const string Error = "ERROR";

        public const string Unknown = "UNKNOWN";
    }
}
