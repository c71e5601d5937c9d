/*
 * Tests how a SQL Server master-files row maps to a CREATE DATABASE filespec, and how a filespec
 * is built directly. Sizes arrive as 8 KB pages. The test checks both the byte size and the
 * rendered SQL, including the doubled single quote in the path and the doubled bracket in the
 * name.
 */
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Units;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class FilespecTests
    {
        /// <summary>
        /// Traced: 128 pages × 8 KB = 1024 KB, shown as 1MB. 131072 pages is 1GB and 13107200 pages
        /// is 100GB. 100 pages is 800KB and stays in KB. A max of -1 or 0 leaves MAXSIZE out.
        /// </summary>
        [Theory]
        [InlineData(128L, -1L, "(NAME = [db_DATA], FILENAME = N'D:\\Data\\o''db.mdf', SIZE = 1MB)")]
        [InlineData(131072L, 13107200L, "(NAME = [db_DATA], FILENAME = N'D:\\Data\\o''db.mdf', SIZE = 1GB, MAXSIZE = 100GB)")]
        [InlineData(100L, 0L, "(NAME = [db_DATA], FILENAME = N'D:\\Data\\o''db.mdf', SIZE = 800KB)")]
        public void A_master_files_row_maps_to_the_create_database_filespec(long sizePages, long maxSizePages, string expectedSql)
        {
            var dto = new FilespecDTO { Name = "db_DATA", PhysicalName = @"D:\Data\o'db.mdf", TypeDesc = FilespecDTO.DataFileType, Size = sizePages, MaxSize = maxSizePages };

            var filespec = FilespecMapping.MapToFileSpec(dto);

            Assert.Equal(sizePages * 8 * 1024, filespec.Size.Value.Bytes);
            Assert.Equal(expectedSql, filespec.SQL);
        }

        [Fact]
        public void A_new_filespec_takes_a_max_size_and_a_bracketed_name()
        {
            // The cast turns the raw name into an Identifier. With no size set, the SQL leaves out
            // SIZE and shows only MAXSIZE.
            var filespec = new Filespec((Identifier)"build]db_LOG", "/var/opt/mssql/data/x.ldf").WithMaxSize(InformationSizeExtensions.Gigabytes(2));

            Assert.Equal("(NAME = [build]]db_LOG], FILENAME = N'/var/opt/mssql/data/x.ldf', MAXSIZE = 2GB)", filespec.SQL);
        }
    }
}
