/*
 * Reduces the client's IP address to a subnet string by replacing its last group with zeros. The
 * address comes from the first X-Forwarded-For entry when that header is present, and otherwise
 * from the connection.
 */
using System.Web;

namespace Shared.Web.Utilities
{
    public class GetSubnetForRequest
    {
        private const string RequestForwardedAddressHeader = "X-Forwarded-For";

        public static string ForContext(HttpContextBase context)
        {
            var forwardedAddressHeader = context.Request.Headers.Get(RequestForwardedAddressHeader);
            if (forwardedAddressHeader != null)
            {
                // Only the first comma-separated entry is used, and its surrounding spaces are
                // trimmed later.
                return GetSubnetForIpAddress(forwardedAddressHeader.Split(',')[0]);
            }

            return GetSubnetForIpAddress(context.Request.UserHostAddress);
        }

        private static string GetSubnetForIpAddress(string ipAddress)
        {
            if (string.IsNullOrWhiteSpace(ipAddress))
                return null;

            var seperatorCharacter = ipAddress.Contains(".") ? "." : ":";

            return FormatIpAddressAsSubnet(ipAddress, seperatorCharacter);
        }

        private static string FormatIpAddressAsSubnet(string ipAddress, string separatorCharacter)
        {
            var replacementBit = separatorCharacter == "." ? "0" : "0000";
            var address = ipAddress.Trim();

            var lastSeparatorCharacterIndex = address.LastIndexOf(separatorCharacter);
            if( lastSeparatorCharacterIndex == -1 )
            {
                return address;
            }

            return address.Substring(0, lastSeparatorCharacterIndex) + separatorCharacter + replacementBit;
        }
    }
}
