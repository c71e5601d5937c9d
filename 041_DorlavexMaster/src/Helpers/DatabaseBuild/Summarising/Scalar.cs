/*
 * Holds a numbered name with an SQL identifier built only from ID; the only constructor requires
 * both ID and name.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    public class Scalar
    {
        public Scalar(int id, string name)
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
                // ID 3 yields Scalar_3.
                return $"Scalar_{ID}";
            }
        }
    }
}
