using System;
using Newtonsoft.Json;

namespace Dorlavex.Master.Models {
    /// <summary>
    /// <para>This type could be replaced with a Vogen type. It is basically equivalent to a <c>string?</c>, but with extra validation.</para>
    /// </summary>
    [JsonConverter(typeof(JobIDSerializer))]
    public readonly struct JobID
    {
        /// <summary>
        /// <para>MAX_JOB_ID_LENGTH is limited by the longest possible JobID emitted by AWS Batch, or our own uuid implimentation (whichever is longer). This is still considerably less than the limit of 128 characters that AWS Batch would allow.</para>
        /// </summary>
        const int MAX_JOB_ID_LENGTH = 50;

        //We hide the null value. Hence the null value private. Use JobID.None instead.
        const string NULL_STRING = null;

        /// <summary>
        /// <para>Private constructor. The validation is done in the 'Create' method, so validated JobIDs can be constructed without the need for exceptions to be thrown. This constructor must not allow arbitrary JobIDs to be created</para>
        /// </summary>
        /// <param name="value">A nullable string that will contain the JobID.</param>
        JobID(string value)
            => Value = value;

        /// <summary>
        /// False only for JobID.None, since Create never stores empty or whitespace values.
        /// </summary>
        public bool HasValue => Value is not null;

        /// <summary>
        /// <para> This value cannot be null externally, only equivalent to null. C# code can still store a value of (JobID)null, but that should be an obvious error in code, and will not persist to the database.</para>
        /// </summary>
        string Value { get; }

        /// <summary>
        /// <para>JobIDs are cast directly from native strings when the output of aws-batch's msgpack messages are deserialised. A JobID with a value of null is equivalent to an aws-batch job with no ID (thus far never encountered in practice). The phocasconnect version will instead store this JobID as a value of 'None', which shouldn't actually be persisted to the DB, but is handled here.</para>
        /// </summary>
        /// <param name="jobID">Null, empty or whitespace gives JobID.None</param>
        /// <returns>JobId</returns>
        /// <exception cref="System.ArgumentException">Thrown if passed a parameter that exceeds the max length.</exception>
        public static JobID Create(string jobID) {
            // Null, empty and whitespace all collapse to the single None value rather than an
            // empty ID.
            if(string.IsNullOrWhiteSpace(jobID)) {
                return JobID.None;
            }

            // A 51-character ID throws; exactly 50 is accepted.
            if(jobID.Length > MAX_JOB_ID_LENGTH) {
                throw new ArgumentException("jobID is too long.", nameof(jobID));
            }

            // Only this path and None reach the private constructor, so every JobID has passed the
            // checks above.
            return new (jobID);
        }

        /// <summary>
        /// The shared value for "no job ID"; default(JobID) also holds a null Value and compares
        /// equal to it.
        /// </summary>
        public static readonly JobID None = new(NULL_STRING);

        /// <summary>
        /// Cast a JobID to a string value without the Vogen requirement for a declared cast function (Vogen type casts)
        /// </summary>
        public static implicit operator string(JobID jobID) {
            // None converts to a null string, so callers must allow for null.
            return jobID.Value;
        }

        /// <inheritdoc cref="object.Equals(object?)"/>
        public override bool Equals(object? other) {
            // Compares by string value, case sensitive; two None values are equal.
            if(other is JobID jobID) {
                return Value == jobID.Value;
            }

            return false;
        }

        public override int GetHashCode() {
            // None hashes to 0 so it stays consistent with Equals.
            if(Value == null) {
                //It's quite difficult to convince c# that Value can be null, despite its nullable typing being of the form string?
                return 0;
            }

            return Value.GetHashCode();
        }

        /// <summary>
        /// Returns null for None, unlike most ToString implementations.
        /// </summary>
        public override string ToString() => Value;
    }

    /// <summary>
    /// Sends JSON through Create on read, so over-long IDs throw during deserialisation.
    /// </summary>
    public class JobIDSerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType) {
            return typeof(JobID).IsAssignableFrom(objectType);
        }
        public override object? ReadJson(
            JsonReader reader,
            Type objectType,
            object? existingValue,
            JsonSerializer serializer) {

            // Any token that is not a string, including null and numbers, becomes None.
            return reader.Value is ( string jobIDString and not null )
                // Create will either throw an exception or return a JobID with an acceptable (or null) value
                ? JobID.Create(jobIDString)
                : JobID.None;
        }
        public override void WriteJson(
            JsonWriter writer,
            object? value,
            JsonSerializer serializer) {
            // None and non-JobID values are both written as JSON null.
            var jobIDString =
                value is JobID jobID
                ? jobID.ToString()
                : null;

            writer.WriteValue(jobIDString);
        }
    }
}
