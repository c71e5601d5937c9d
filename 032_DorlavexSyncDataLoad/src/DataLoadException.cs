/*
 * Carries data-load failures. Once Enrich has attached an item's ID and name, the message is
 * prefixed with them as "(Item:id:name)"; without enrichment the message is the plain base text.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Sync.DataLoad
{
    public class DataLoadException : Exception
    {
        /// <summary>
        /// When only an inner exception is given, the generic default message is used.
        /// </summary>
        internal DataLoadException(Exception innerException)
            : this(DEFAULT_MESSAGE, innerException)
        {
        }

        internal DataLoadException(string message)
            : base(message)
        {
        }

        internal DataLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public override string Message
        {
            get
            {
                if (this.SyncItemDetails.HasValue)
                {
                    var (itemID, itemName) = this.SyncItemDetails.GetValueOrThrow();
                    return $"(Item:{itemID}:{itemName}) {base.Message}";
                }

                return base.Message;
            }
        }

        private Maybe<(SyncItemId, SyncItemName)> SyncItemDetails { get; set; }

        /// <summary>
        /// Enrich stores the details on the same instance and returns it, so it can be chained in a
        /// throw expression. A second call replaces the earlier details.
        /// </summary>
        public DataLoadException Enrich(SyncItemId syncItemId, SyncItemName syncItemName)
        {
            this.SyncItemDetails = (syncItemId, syncItemName);

            return this;
        }

        private const string DEFAULT_MESSAGE = "Exception occurred during data load.";
    }
}
