using System;

namespace Shared.Sql
{
    /// <summary>
    /// A SQL Server identifier (table, view, column name) that prints itself quoted: [name], with any ] doubled.
    /// </summary>
    public sealed class Identifier : IEquatable<Identifier>
    {
        private Identifier(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Identifier Create(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("An identifier needs a name.", nameof(name));
            return new Identifier(name);
        }

        /// <summary>
        /// A plain string stands for Identifier.Create(string), where an Identifier is expected or cast.
        /// </summary>
        public static implicit operator Identifier(string name) => Create(name);

        public override string ToString() => "[" + Name.Replace("]", "]]") + "]";

        public bool Equals(Identifier other) => other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as Identifier);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
    }
}
