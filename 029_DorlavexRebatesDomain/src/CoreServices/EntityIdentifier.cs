using System;

namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// Names one entity of a source database: the dimension it belongs to and its code there.
    /// Compared by value, so it can key dictionaries and data loaders.
    /// </summary>
    public readonly struct EntityIdentifier : IEquatable<EntityIdentifier>
    {
        public EntityIdentifier(string dimensionName, string entityCode)
        {
            DimensionName = dimensionName;
            EntityCode = entityCode;
        }

        public string DimensionName { get; }

        public string EntityCode { get; }

        public bool Equals(EntityIdentifier other) =>
            string.Equals(DimensionName, other.DimensionName) && string.Equals(EntityCode, other.EntityCode);

        public override bool Equals(object obj) => obj is EntityIdentifier other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(DimensionName, EntityCode);

        public override string ToString() => $"{DimensionName}:{EntityCode}";
    }
}
