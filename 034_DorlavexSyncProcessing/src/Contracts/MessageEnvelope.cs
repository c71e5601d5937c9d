/*
 * A data holder with settable string identifiers and addresses, an array of message type names, an
 * untyped message body and optional sent and expiration times, with no validation of any of them.
 */
using System;

namespace Dorlavex.Sync.Processing.Contracts
{
    public class MessageEnvelope
    {
        public string MessageId { get; set; }

        public string RequestId { get; set; }

        public string CorrelationId { get; set; }

        public string ConversationId { get; set; }

        public string InitiatorId { get; set; }

        public string SourceAddress { get; set; }

        public string DestinationAddress { get; set; }

        public string ResponseAddress { get; set; }

        public string FaultAddress { get; set; }
        
        /// <summary>
        /// An array, so one envelope can list several type names.
        /// </summary>
        public string[] MessageType { get; set; }

        /// <summary>
        /// Typed as object, so a reader has to cast or convert the body itself.
        /// </summary>
        public object Message { get; set; }

        public DateTime? ExpirationTime { get; set; }
        
        public DateTime? SentTime { get; set; }
    }
}
