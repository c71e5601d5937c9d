namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// How spreadsheet columns holding floating point numbers are typed. Strict (the default
    /// value) leaves the detected type alone; a data source treats it as "not chosen yet".
    /// </summary>
    public enum SpreadsheetNumberColumnHandling
    {
        Strict,
        Decimal,
        Float,
        Text
    }
}
