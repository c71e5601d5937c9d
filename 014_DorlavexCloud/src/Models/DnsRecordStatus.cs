namespace Dorlavex.Cloud.Models
{
    /// <summary>
    /// State of an organisation's DNS record: not checked (the lookup failed), missing, pointing at
    /// the load balancer (Set, also read as Ok), or pointing elsewhere.
    /// </summary>
    public enum DnsRecordStatus
    {
        Unchecked,
        Unset,
        Set,
        Ok = Set,
        Incorrect
    }
}
