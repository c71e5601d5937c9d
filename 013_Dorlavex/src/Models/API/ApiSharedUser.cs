/*
 * User sharing target whose JSON output can be cut down to its ID.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Models.API
{
    public class ApiSharedUser
    {
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool External { get; set; }

        public bool Active { get; set; }

        public bool CanView { get; set; }

        public bool CanEdit { get; set; }

        /// <summary>
        /// JsonIgnore keeps this flag out of JSON in both directions. When code sets it, every
        /// other ShouldSerialize method below returns false, so only ID is written.
        /// </summary>
        [JsonIgnore]
        public bool BasicView { get; set; }

        public bool ShouldSerializeName() => !BasicView;
        public bool ShouldSerializeEmail() => !BasicView;
        public bool ShouldSerializeExternal() => !BasicView;
        public bool ShouldSerializeActive() => !BasicView;
        public bool ShouldSerializeCanView() => !BasicView;
        public bool ShouldSerializeCanEdit() => !BasicView;

    }
}
