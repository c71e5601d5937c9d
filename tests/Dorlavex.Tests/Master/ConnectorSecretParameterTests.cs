using Dorlavex.Master.Connectors;
using Dorlavex.Master.Entities;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// A connector's secret parameters go out for editing blanked (Sanitise); saving that list back
    /// keeps the stored secret.
    /// </summary>
    public class ConnectorSecretParameterTests
    {
        [Fact]
        public void A_blanked_secret_saved_back_keeps_the_stored_value()
        {
            var stored = new EFConnectorParameter { ID = 5, ConnectorID = 3, Sequence = 1, Name = "ApiKey", Type = "Secret", Value = "s3cr3t" };
            var sentOut = stored.ToModel().Sanitise();

            sentOut.UpdateDTO(ConnectorId.From(3), 1, stored);

            Assert.Equal("s3cr3t", stored.Value);
        }
    }
}
