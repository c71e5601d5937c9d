// Stand-in for OpenTelemetry.ResourceDetectors.AWS.AWSEC2ResourceDetector: detects no EC2 attributes here.
using OpenTelemetry.Resources;

namespace OpenTelemetry.ResourceDetectors.AWS
{
    public sealed class AWSEC2ResourceDetector : IResourceDetector
    {
        public Resource Detect()
        {
            return Resource.Empty;
        }
    }
}
