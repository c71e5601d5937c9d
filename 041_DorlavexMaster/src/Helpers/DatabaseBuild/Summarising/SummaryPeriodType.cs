using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    /// <summary>
    /// Class SummaryPeriodType.
    /// </summary>
    public class SummaryPeriodType
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="SummaryPeriodType"/> class.
        /// </summary>
        public SummaryPeriodType()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="SummaryPeriodType"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="quantity">The quantity.</param>
        public SummaryPeriodType(int id, string name, int quantity)
        {
            ID = id;
            Name = name;
            Quantity = quantity;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        /// <summary>
        /// Gets the name or ID.
        /// </summary>
        /// <value>The name or ID.</value>
        public string NameOrID => ID >= 0 ? ID.ToString() : Name;
        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>The quantity.</value>
        public int Quantity { get; set; }

        /// <summary>
        /// Gets the name of the unsummarised column.
        /// </summary>
        public Identifier UnsummarisedColumnName => (Identifier)("Period_" + NameOrID);

        /// <summary>
        /// Gets the wrapped title.
        /// </summary>
        /// <value>The wrapped title.</value>
        public string WrappedTitle
        {
            get { return $"[Period_{NameOrID}]"; }
        }
    }
}
