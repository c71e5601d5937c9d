namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// The rebates database connection string, as its own type so it can be registered and
    /// injected; it converts to a plain string wherever one is expected.
    /// </summary>
    public sealed class ConnectionString
    {
        public ConnectionString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static implicit operator string(ConnectionString connectionString) => connectionString?.Value;

        public override string ToString() => Value;
    }
}
