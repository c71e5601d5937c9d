using Vogen;

namespace Dorlavex.Master.Values;

/// <summary>
/// The name of an HTTP response header the application sets or removes. Value is the name as it
/// goes on the wire; an explicit (string) cast gives the same.
/// </summary>
[ValueObject(typeof(string))]
[Instance("XFrameOptions", "X-Frame-Options")]
[Instance("ContentSecurityPolicy", "Content-Security-Policy")]
[Instance("StrictTransportSecurity", "Strict-Transport-Security")]
[Instance("XContentTypeOptions", "X-Content-Type-Options")]
[Instance("ReferrerPolicy", "Referrer-Policy")]
[Instance("PermissionsPolicy", "Permissions-Policy")]
[Instance("XTotalCount", "X-Total-Count")]
public readonly partial struct HeaderName
{
    private static Validation Validate(string value) => string.IsNullOrWhiteSpace(value)
        ? Validation.Invalid("A header name cannot be empty.")
        : Validation.Ok;
}
