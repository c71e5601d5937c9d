/*
 * Chooses the normalizer that fits a given sync data type code.
 */
namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    public interface IDataNormalizerFactory
    {
        IDataNormalizer GetNormalizerForDataType(string dataType);
    }
}
