using Shared.Units;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Turns a sys.master_files row into the Filespec that would create such a file.
    /// </summary>
    public static class FilespecMapping
    {
        private const long BytesPerPage = 8 * InformationSize.BytesPerKilobyte;

        /// <summary>
        /// Sizes are pages of 8 KB; a max size of -1 (unlimited) or 0 (no growth) sets no MAXSIZE.
        /// </summary>
        public static Filespec MapToFileSpec(FilespecDTO dto)
        {
            var filespec = new Filespec(Identifier.Create(dto.Name), dto.PhysicalName)
                .WithSize(InformationSize.FromBytes(dto.Size * BytesPerPage));

            return dto.MaxSize > 0
                ? filespec.WithMaxSize(InformationSize.FromBytes(dto.MaxSize * BytesPerPage))
                : filespec;
        }
    }
}
