/*
 * Holds the table name and column for one side of a join condition; the IDbObject overload takes
 * the name from the object.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class JoinParticipant
    {
        public JoinParticipant(IDbObject obj, Identifier column)
            : this(obj.Name, column) { }

        public JoinParticipant(Identifier name, Identifier column)
        {
            Name = name;
            Column = column;
        }

        public Identifier Name { get; }

        public Identifier Column { get; }
    }
}
