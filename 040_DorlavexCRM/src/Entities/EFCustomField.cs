namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [CustomColumn] table: one column (ColumnName, e.g. Field_42) of a custom
    /// table. CustomisationID is stored in the TableID column and Name in the Title column.
    /// </summary>
    public class EFCustomField
    {
        public int ID { get; set; }
        public int CustomisationID { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Type { get; set; }
        public string ColumnName { get; set; }
        public bool IsRequired { get; set; }
        public bool IsVisible { get; set; }
        public string Lookup { get; set; }

        public virtual EFCustomisation Customisation { get; set; }
    }
}
