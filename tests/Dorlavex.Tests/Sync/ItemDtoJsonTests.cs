/*
 * Checks that ItemDto keeps each object property in step with its JSON-string twin: ClientMetadata
 * with ClientMetadataJSON, and IncrementalDataColumnNames with IncrementalDataColumnNamesJSON. It
 * holds both after a Newtonsoft round trip and when only the string form is assigned.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class ItemDtoJsonTests
    {
        [Fact]
        public void Stored_json_forms_read_and_write_the_same_values_as_the_objects()
        {
            var item = new ItemDto
            {
                ID = 7,
                Name = "Orders",
                ClientMetadata = new ClientMetadataDto { Type = ItemDtoConstants.SyncClientSql, DatabaseDriver = "ODBC" },
                IncrementalDataColumnNames = new List<string> { "Id", "Date" },
            };

            // A serialize-then-deserialize round trip must restore the objects and give the same
            // string forms.
            var copy = JsonConvert.DeserializeObject<ItemDto>(JsonConvert.SerializeObject(item));
            Assert.Equal(item.ClientMetadataJSON, copy.ClientMetadataJSON);
            Assert.Equal(new[] { "Id", "Date" }, copy.IncrementalDataColumnNames);

            // What a PATCH with ClientMetadataJSON / IncrementalDataColumnNamesJSON sets.
            copy.ClientMetadataJSON = "{\"Type\":\"APIv2\"}";
            copy.IncrementalDataColumnNamesJSON = "[\"Key\"]";
            // The objects are read back after only the strings were set, showing that the strings
            // are parsed into them.
            Assert.Equal("APIv2", copy.ClientMetadata.Type);
            Assert.Equal(new[] { "Key" }, copy.IncrementalDataColumnNames);
        }
    }
}
