// Stand-in for System.IdentityModel.Metadata.EntityId (framework System.IdentityModel; missing under Mono).
namespace System.IdentityModel.Metadata
{
    /// <summary>A SAML entity's identifier (usually a URL).</summary>
    public class EntityId
    {
        public EntityId(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }
}
