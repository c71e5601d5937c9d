/*
 * Pairs a normalised record name with its string value.
 */
namespace Dorlavex.Cloud.Infrastructure;

public record DnsEntry(RecordName Name, string Value);
