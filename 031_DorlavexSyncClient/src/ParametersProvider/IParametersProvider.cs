using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    /// <summary>
    /// Supplies the parameters of a source, iteration or data item and substitutes their
    /// {{Name}} placeholders into text.
    /// </summary>
    public interface IParametersProvider
    {
        string ApplyParameters(string input, bool includeMaskedParams = true);

        IReadOnlyList<IParameter> GetParameters();

        void Invalidate();
    }
}
