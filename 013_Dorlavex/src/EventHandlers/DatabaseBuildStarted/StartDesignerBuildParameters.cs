/*
 * Parameters for a designer build request. The constructor passes the action name "start-build" to
 * the base class.
 */
namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public class StartDesignerBuildParameters : AbstractLambdaParameters
    {
        public StartDesignerBuildParameters() : base("start-build")
        {
        }

        /// <summary>
        /// The password, init vector and data key are raw bytes rather than strings.
        /// </summary>
        public byte[] AesInitVector { get; set; }
        public string DatabaseHost { get; set; }
        public byte[] DatabasePassword { get; set; }
        public string DatabaseUsername { get; set; }
        public long DatabaseVersion { get; set; }
        public string DesignJson { get; set; }
        public int DesignVersion { get; set; }
        public byte[] EncryptedDataKey { get; set; }
        public string SyncDatabaseName { get; set; }
    }
}
