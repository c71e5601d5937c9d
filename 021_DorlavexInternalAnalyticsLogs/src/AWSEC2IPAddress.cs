/*
 * Carries one instance's address record as an INoOrganisationEventLog, under its own type tag and
 * source label. Both constructors set LogStructure once, and PayloadToString hands that five-field
 * structure to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class AWSEC2IPAddress : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public static TypeEnum LogType = TypeEnum.AWS_EC2_IPADDRESS;
        public static string Source = "AWS";

        /// <summary>
        /// Keeps a reference to the passed structure rather than copying it, so edits made after
        /// construction reach the payload.
        /// </summary>
        public AWSEC2IPAddress(AWSEC2IPAddressStructure properties)
        {
            LogStructure = properties;
        }

        public class AWSEC2IPAddressStructure : ILogStructure
        {
            public string ResourceId { get; set; }
            public string InstanceType { get; set; }
            public string State { get; set; }
            public string PrivateIPAddress { get; set; }
            public string AvailabilityZone { get; set; }

            public AWSEC2IPAddressStructure()
            {
            }
        }

        /// <summary>
        /// Every argument defaults to null, so any field left out stays null. All five are strings,
        /// so passing them by position in the wrong order still compiles.
        /// </summary>
        public AWSEC2IPAddress(string resourceId = null, string instanceType = null, string state = null, string privateIPAddress = null, string availabilityZone = null)
        {
            LogStructure = new AWSEC2IPAddressStructure()
            {
                ResourceId = resourceId,
                InstanceType = instanceType,
                State = state,
                PrivateIPAddress = privateIPAddress,
                AvailabilityZone = availabilityZone,
            };
        }

        public ILogStructure LogStructure { get; }


        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
