using Newtonsoft.Json;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// The person acting behind a session, such as a console operator signed in as the shared
    /// "Dorlavex" user. It is stored as a JSON string in the Session table's Principal column.
    /// </summary>
    public readonly struct Principal
    {
        [JsonConstructor]
        public Principal(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToJsonString() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// An empty column gives null.
        /// </summary>
        public static Principal? FromJsonString(string json) =>
            string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<Principal>(json);

        public override string ToString() => Name;
    }
}
