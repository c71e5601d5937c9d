namespace Dorlavex.Master.Models
{
    /// <summary>
    /// The user facing version of the parameter model
    /// </summary>
    public class UserFacingParameter : Parameter
    {
        /// <summary>
        /// Holds the real value even for secrets, so the length can still be reported.
        /// </summary>
        string _value;

        /// <summary>
        /// <para>User-facing, secret values are hidden and no value is provided.</para>
        /// </summary>
        public override string Value
        {
            // Secrets read back as null, but the setter still stores the value.
            get => this.IsSecret ? null : _value;
            set => _value = value;
        }

        /// <summary>
        /// ValueLength is slightly side-stepped here to provide secret serialisation. This allows us to not break an app that is expecting 'ValueLength' to be of type int
        /// while still supporting null.
        /// </summary>
        /// <returns>The length of the value string stored in this object, or null if there was no value</returns>
        public override int? ValueLength => _value?.Length;
    }
}
