using CSharpFunctionalExtensions;
using NLog;
using System;
using Vogen;

namespace Dorlavex.Identity
{
    [ValueObject(underlyingType: typeof(string), conversions: Conversions.TypeConverter)]
    [Instance("None", "0")]
    public partial struct GlobalIdentifier
    {
        /// <summary>
        /// A constant, so the int branch in Validate is always accepted and the error text always
        /// mentions the int form.
        /// </summary>
        public const bool BackwardsCompatible = true;

        //Annoying Guid handling, should remove.
        public static GlobalIdentifier From(Guid value) => From(value.ToString());
        /// <summary>
        /// Accepts any parseable Guid or int string; "None" is built from "0", which passes the int
        /// check.
        /// </summary>
        static Validation Validate(string value) => (Guid.TryParse(value, out _) || int.TryParse(value, out _)) ? Validation.Ok : Validation.Invalid("Global ID must be a Guid" + (BackwardsCompatible ? " (or backward compatible as an int)" : ""));

        /// <summary>
        /// Exposes the underlying Guids.
        /// </summary>
        /// <returns></returns>
        public Guid? AsGuid()
        {
            // An int-form value such as "42" gives null, not an exception.
            if (!Guid.TryParse(Value, out var guid)) return null;
            return guid;
        }

        /// <summary>
        /// Returns the lookedup metadata id represented by this GlobalIdentifier, specifically a Guid or an int string.
        /// Using the passed in lookup.  
        /// 
        /// Will log as a warning if the int is not zero.  
        /// Will throw if the int could not be looked up and allowNoLookup is false
        /// </summary>
        /// <typeparam name="T">The type of Global Id this is.  The lookup is capable of handling Guids of this shape</typeparam>
        /// <param name="globalIdLookup">The IGlobalIdentifierLookup to use as the lookup mechanism</param>
        /// <param name="path"></param>
        /// <param name="allowNoLookup"></param>
        /// <returns></returns>
        public int ToId<T>(IGlobalIdentifierLookup globalIdLookup, string path, bool allowNoLookup = true)
            where T : IGlobalIdentifiable<T, int>
        {

            // Only a nonzero int that the lookup does not treat as the expected format for T is
            // warned about; "0" and Guids fall straight through to the lookup.
            if (!globalIdLookup.IsExpectedFormat<T>(Value) && int.TryParse(Value, out var result) && result != 0)
            {
                Logger.Warn("Unexpected ID {idParameter}; in Path {Path}", Value, path);
                // With allowNoLookup left true the value is still passed to the lookup after the
                // warning; only false stops it here.
                if (!allowNoLookup) throw new ArgumentException("Unable to lookup id: " + Value);
            }
            return globalIdLookup.ToID<T>(Value);
        }
        private static NLog.ILogger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();
    }
}
