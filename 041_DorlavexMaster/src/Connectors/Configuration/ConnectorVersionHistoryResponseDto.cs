using System;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Master.Connectors.Configuration
{
    /// <summary>
    /// One entry in a connector's version history.
    /// </summary>
    public class ConnectorVersionHistoryResponseDto
    {
        /// <summary>
        /// This is the internal consecutive version number of the connector version
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// This is the external, marketing version of the connector version
        /// (first ver = 1, second ver = 2, ...)
        /// </summary>
        public int Version { get; set; }

        public string Comment { get; set; }
        /// <summary>
        /// Carries its offset, so the time zone of the change is kept.
        /// </summary>
        public DateTimeOffset ModifiedAt { get; set; }

        /// <summary>
        /// Serialised through the UserId identifier converter instead of as a bare integer. Null
        /// remains allowed.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? ModifiedBy { get; set; }

        public string ModifiedByName { get; set; }
    }

    public static class ConnectorVersionHistoryResponseDtoExtensions
    {
        /// <summary>
        /// Copies a stored version row field for field, so ModifiedByName must already be set on
        /// the model.
        /// </summary>
        public static ConnectorVersionHistoryResponseDto ToHistoryDto(this Models.DorlavexConnectVersion model)
        {
            return new ConnectorVersionHistoryResponseDto
            {
                ID = model.ID,
                Version = model.Version,
                Comment = model.Comment,
                ModifiedAt = model.ModifiedAt,
                ModifiedBy = model.ModifiedBy,
                ModifiedByName = model.ModifiedByName,
            };
        }
    }
}
