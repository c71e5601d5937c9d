/*
 * Negates each value it is given, so 12.5 becomes -12.5.
 */
namespace Dorlavex.Query.Finance.Statement.Transformation
{
    internal class SignFlipTransformer : INumericValueTransformer
    {
        public double GetOutput(double input)
        {
            return input * -1;
        }
    }
}
