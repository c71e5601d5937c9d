/*
 * Checks that a column whose user-defined type is empty is read by its incoming type through the
 * part-file reader.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item.ProcessItemCommand;
using Xunit;

namespace Dorlavex.Tests.SyncProcessing
{
    public class PartFileDataReadersCollectionTests
    {
        [Fact]
        public void A_column_with_an_empty_user_defined_type_is_read_by_its_incoming_type()
        {
            // Amount has an empty user-defined type, so its incoming type "N0" must drive
            // normalisation. Code's "U" matches its incoming type.
            var item = AutoFake.Of<IItemEntity>().On("get_Columns", _ => new List<Column>
            {
                new Column { Name = "Amount", Type = "N0", UserDefinedType = "" },
                new Column { Name = "Code", Type = "U", UserDefinedType = "U" },
            }).As<IItemEntity>();
            var parts = AutoFake.Of<IItemProcessingPartsProvider>()
                .On("GetPart", _ => new MemoryStream(Encoding.UTF8.GetBytes("Amount|Code\n|abc\n"))).As<IItemProcessingPartsProvider>();
            var columns = new List<IColumnContract> { new ColumnDto { Name = "Amount", Type = "N0" }, new ColumnDto { Name = "Code", Type = "U" } };

            // One part's metadata yields one reader, so Single takes it and fails on any other
            // count.
            using (var reader = new PartFileDataReadersCollection(item, new[] { new ItemPartMetadata { Index = 0 } }, columns, parts, new DataNormalizerFactory(true), null).Single())
            {
                Assert.True(reader.Read());
                // The empty Amount comes back as "0" once read as N0.
                Assert.Equal("0", reader.GetValue(0));
                Assert.Equal("abc", reader.GetValue(1));
            }
        }
    }
}
