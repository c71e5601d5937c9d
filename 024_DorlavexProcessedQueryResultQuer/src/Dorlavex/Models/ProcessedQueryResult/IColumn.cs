namespace Dorlavex.Models.ProcessedQueryResult
{
    /// <summary>
    /// A column of a processed query result, as the pages and exports read it.
    /// </summary>
    public interface IColumn
    {
        string ID { get; }

        string Name { get; }

        string Title { get; }

        string Subtitle { get; }

        string Group { get; }

        string AppendTo { get; }

        string DataType { get; }

        string Format { get; }

        bool IsProperty { get; }

        bool IsHidden { get; }

        int Level { get; }

        string MergedWith { get; }
    }
}
