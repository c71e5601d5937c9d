using Shared.Sql;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    /// <summary>
    /// A dimension or, when ParentID is set, a group within a dimension; Groups starts empty rather
    /// than null.
    /// </summary>
    public class Dimension
    {
        public Dimension()
        {
            Groups = new List<Dimension>();
        }

        public Dimension(int id, string name) : this()
        {
            ID = id;
            Name = name;
            // -1 marks a top-level dimension; IsGroup relies on this value.
            ParentID = -1;
        }

        /// <summary>
        /// Dimension with a parent (i.e Group)
        /// </summary>
        public Dimension(int id, string name, int parentID) : this()
        {
            ID = id;
            Name = name;
            ParentID = parentID;
        }

        public int Count { get; set; }

        /// <summary>
        /// Decide the best type of data type for this column. Constrains the size of the table.
        /// </summary>
        public string DataType
        {
            get
            {
                // Boundaries are inclusive: Count 255 gives tinyint, 256 gives smallint, 32767
                // smallint and 32768 int.
                if (Count <= byte.MaxValue)
                {
                    return "tinyint";
                }
                else if (Count <= short.MaxValue)
                {
                    return "smallint";
                }
                else
                {
                    return "int";
                }
            }
        }

        public List<Dimension> Groups { get; set; }

        public Identifier EntityTableGroupColumnName
        {
            get
            {
                // For ID 7 this yields Grp_7; the name depends only on ID, so changing ID renames
                // the column.
                return $"Grp_{ID}";
            }
        }

        public Identifier FactObjectColumnName
        {
            get
            {
                // For ID 7 this yields Branch_7.
                return $"Branch_{ID}";
            }
        }

        public string GroupTitle
        {
            get
            {
                return EntityTableGroupColumnName.ToString();
            }
        }

        public string WrappedTitle
        {
            get
            {
                return FactObjectColumnName.ToString();
            }
        }

        public int ID { get; set; }

        public bool IsGroup
        {
            get
            {
                return ParentID != -1;
            }
        }

        /// <summary>
        /// Mark the dimension as suppressed, the build won't load it now, queries referencing it will error.
        /// </summary>
        public bool IsSuppressed { get; set; }

        public string Name { get; set; }

        public int ParentID { get; set; }
    }
}
