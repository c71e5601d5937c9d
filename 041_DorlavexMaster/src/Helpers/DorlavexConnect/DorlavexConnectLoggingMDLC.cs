/*
 * Holds the identity of a DorlavexConnect item, which is its id, name, version and whether it is
 * scheduled. The values are fixed at construction and rendered as one bracketed line of text by
 * ToString.
 */
namespace Dorlavex.Master.Helpers.DorlavexConnect
{
    public class DorlavexConnectLoggingMdlc
    {
        private string DorlavexConnectName { get; }
        private int DorlavexConnectVersion { get; }
        private int DorlavexConnectId { get; }
        private bool Scheduled { get; }

        /// <summary>
        /// Values are stored as given. A null name is not rejected, and string.Format prints it as
        /// an empty Name field.
        /// </summary>
        public DorlavexConnectLoggingMdlc(int dorlavexConnectId, bool scheduled, string name, int version)
        {
            DorlavexConnectId = dorlavexConnectId;
            DorlavexConnectName = name;
            DorlavexConnectVersion = version;
            Scheduled = scheduled;
        }

        /// <summary>
        /// For example, id 5, name "Sync", version 2, scheduled true gives "DorlavexConnect[ID: 5,
        /// Name: Sync, Version: 2, Scheduled: True]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("DorlavexConnect[ID: {0}, Name: {1}, Version: {2}, Scheduled: {3}]",
                DorlavexConnectId,
                DorlavexConnectName,
                DorlavexConnectVersion,
                Scheduled);
        }
    }
}
