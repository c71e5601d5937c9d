/*
 * Reads a database's file list from the server catalog and narrows it by file type.
 * DatabaseFilespecs runs one parameterised query and turns each row into a FilespecDTO; DataFiles
 * and LogFiles then filter any such sequence by TypeDesc.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Shared.Sql.Connection
{
    public static class FilespecExtensions
    {
        /// <summary>
        /// The files of the named database, read from sys.master_files (so any connection on the server
        /// can read them); none when the database doesn't exist.
        /// </summary>
        public static IEnumerable<FilespecDTO> DatabaseFilespecs(this IWrappedDBConnection connection, string databaseName)
        {
            // DB_ID returns NULL for an unknown name, so no row matches. The casts to bigint are
            // needed because the (long) unboxing below fails on a boxed int.
            const string sql = @"select mf.[name], mf.[physical_name], mf.[type_desc], cast(mf.[size] as bigint) as [size], cast(mf.[max_size] as bigint) as [max_size]
from sys.master_files mf
where mf.[database_id] = DB_ID(@databaseName)
order by mf.[file_id]";

            var table = connection.DataTable(sql, new SqlParameter("@databaseName", databaseName));
            // ToList runs the mapping at once, so the result no longer depends on the DataTable.
            return table.Rows.Cast<DataRow>()
                .Select(row => new FilespecDTO
                {
                    Name = (string)row["name"],
                    PhysicalName = (string)row["physical_name"],
                    TypeDesc = (string)row["type_desc"],
                    Size = (long)row["size"],
                    MaxSize = (long)row["max_size"],
                })
                .ToList();
        }

        public static IEnumerable<FilespecDTO> DataFiles(this IEnumerable<FilespecDTO> filespecs) =>
            filespecs.Where(fs => fs.TypeDesc == FilespecDTO.DataFileType);

        public static IEnumerable<FilespecDTO> LogFiles(this IEnumerable<FilespecDTO> filespecs) =>
            filespecs.Where(fs => fs.TypeDesc == FilespecDTO.LogFileType);
    }
}
