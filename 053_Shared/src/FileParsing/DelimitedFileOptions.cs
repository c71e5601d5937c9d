namespace Shared.FileParsing
{
    /// <summary>
    /// How a <see cref="DelimitedFile"/> is laid out: the text between fields, and whether its first
    /// record names the columns (and so is not data).
    /// </summary>
    public class DelimitedFileOptions
    {
        public DelimitedFileOptions(string delimiter, bool hasHeaderRow)
        {
            Delimiter = delimiter;
            HasHeaderRow = hasHeaderRow;
        }

        public string Delimiter { get; }

        public bool HasHeaderRow { get; }

        /// <summary>The character a field is wrapped in when it holds the delimiter, a quote or a line break; a quote inside is doubled.</summary>
        public char Quote { get; } = '"';
    }
}
