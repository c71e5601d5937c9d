/*
 * Checks that an organisation event log reports its type and serialises its payload with
 * camel-cased property names and nulls kept. It also checks that the custom resolver camel-cases
 * property names while leaving dictionary keys exactly as written.
 */
using System.Collections.Generic;
using Dorlavex.InternalAnalytics.Logs;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.InternalAnalytics
{
    public class LogPayloadTests
    {
        [Fact]
        public void A_log_record_serialises_its_structure_in_camel_case()
        {
            IOrganisationEventLog log = new DashboardUsageLog(dashboardId: "5", userId: null);
            Assert.Equal(TypeEnum.DASHBOARD_USAGE, log.GetLogType());
            Assert.Equal("{\"dashboardId\":\"5\",\"userId\":null}", log.PayloadToString());
        }

        [Fact]
        public void Dictionary_keys_keep_their_case()
        {
            var settings = new JsonSerializerSettings { ContractResolver = new CamelCaseExceptDictionaryKeysResolver() };
            // ProcessTypes becomes processTypes, but the key "ByDate" keeps its capital B.
            var json = JsonConvert.SerializeObject(new { ProcessTypes = new Dictionary<string, int> { { "ByDate", 3 } } }, settings);
            Assert.Equal("{\"processTypes\":{\"ByDate\":3}}", json);
        }
    }
}
