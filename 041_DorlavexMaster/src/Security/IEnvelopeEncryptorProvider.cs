using Amazon;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// Gives the envelope encryptor for a region (the default region when none is given).
    /// </summary>
    public interface IEnvelopeEncryptorProvider
    {
        IEnvelopeEncryptor Get(RegionEndpoint region = null);
    }
}
