namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// One named permission of a profile, granted when Value is true.
    /// </summary>
    public class ProfileSetting
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int ProfileID { get; set; }

        public bool Value { get; set; }

        public virtual Profile Profile { get; set; }
    }
}
