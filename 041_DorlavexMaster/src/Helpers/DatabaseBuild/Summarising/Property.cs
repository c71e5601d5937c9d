/*
 * Pairs a numbered name with an SQL identifier built from the ID alone, so renaming leaves Title
 * unchanged.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    public class Property
    {
        public Property()
        {
        }

        public Property(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public Identifier Title
        {
            get
            {
                // ID 7 yields TranCat_7.
                return $"TranCat_{ID}";
            }
        }
    }
}
