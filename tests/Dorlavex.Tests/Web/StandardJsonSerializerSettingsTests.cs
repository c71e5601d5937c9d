/*
 * Serialises and deserialises through Newtonsoft.Json with
 * StandardJsonSerializerSettings.Settings. Output property names become camel case while
 * dictionary keys keep their case. A PATCH body deserialises into an OData Delta that records only
 * the properties sent.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Json;
using Microsoft.AspNet.OData;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The JSON settings the web application's controllers write and read with.
    /// </summary>
    public class StandardJsonSerializerSettingsTests
    {
        /// <summary>
        /// Public and nested so the serializer and Delta can reach it. The dictionary property
        /// shows that key casing is left alone.
        /// </summary>
        public class Source
        {
            public string Name { get; set; }
            public int Interval { get; set; }
            public Dictionary<string, int> Counts { get; set; }
        }

        [Fact]
        public void Writes_camel_case_properties_but_keeps_dictionary_keys()
        {
            var json = JsonConvert.SerializeObject(new Source { Name = "Sales", Counts = new Dictionary<string, int> { ["OrgID"] = 1 } }, StandardJsonSerializerSettings.Settings);

            // Interval is written even at its default of zero, so default values are not dropped
            // from the output.
            Assert.Equal("{\"name\":\"Sales\",\"interval\":0,\"counts\":{\"OrgID\":1}}", json);
        }

        [Fact]
        public void Reads_a_patch_body_into_a_delta_with_only_the_sent_properties_changed()
        {
            var delta = JsonConvert.DeserializeObject<Delta<Source>>("{\"interval\":15}", StandardJsonSerializerSettings.Settings);

            Assert.Equal(new[] { "Interval" }, delta.GetChangedPropertyNames().ToArray());
            var source = new Source { Name = "Sales", Interval = 5 };
            delta.Patch(source);
            // Name keeps its earlier value because it was absent from the body.
            Assert.Equal(("Sales", 15), (source.Name, source.Interval));
        }
    }
}
