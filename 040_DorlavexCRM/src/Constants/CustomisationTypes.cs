namespace Dorlavex.CRM.Constants
{
    /// <summary>
    /// The values of [CustomTable].[Type]. A single-row table holds one row per entity, saved
    /// with the entity; a table of rows holds any number, edited row by row.
    /// </summary>
    public static class CustomisationTypes
    {
        public const string SINGLE_ROW = "SingleRow";
        public const string TABLE_OF_ROWS = "TableOfRows";
    }
}
