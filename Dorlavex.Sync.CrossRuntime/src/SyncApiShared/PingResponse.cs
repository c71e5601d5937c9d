namespace Dorlavex.SyncApi.Shared
{
    /// <summary>
    /// Body of the service's anonymous GET /ping: "OK" when it serves, "UPGRADING" while the
    /// organisation is locked for an upgrade. The sync client's service checker reads it.
    /// </summary>
    public class PingResponse
    {
        public const string OK = "OK";
        public const string UPGRADING = "UPGRADING";

        public string Response { get; set; }

        public static PingResponse Ok() => new PingResponse { Response = OK };

        public static PingResponse Upgrading() => new PingResponse { Response = UPGRADING };
    }
}
