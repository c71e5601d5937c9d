namespace Dorlavex.Query.Finance.Statement.Transformation
{
    /// <summary>
    /// Maps a numeric cell value to the value shown.
    /// </summary>
    public interface INumericValueTransformer
    {
        double GetOutput(double input);
    }
}
