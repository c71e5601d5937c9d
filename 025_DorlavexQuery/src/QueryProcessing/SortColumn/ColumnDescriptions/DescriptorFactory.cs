/*
 * Turns a mode string into a column descriptor whose Describe call lists a query's result columns
 * in order. Ten of the named branches build a CompositeColumnDescriptor whose first child is
 * PropertyColumnDescriptor, so property columns come before that mode's measure columns. "Search"
 * returns property columns alone, and "Transaction" uses a descriptor that lists its own
 * properties. Every call builds fresh instances and the factory keeps no state, so a returned
 * descriptor is never shared between callers.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions
{
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MarketMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MatrixMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MatrixVarianceMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes;
    using PeriodMode = Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodMode;
    using PeriodStreamMode = Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodStreamMode;
    using PeriodVarianceMode = Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes.PeriodVarianceMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.StreamMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.VarianceMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.TotalMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.CustomMode;
    using Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.TransactionMode;

    public class DescriptorFactory : IDescriptorFactory
    {
        /// <summary>
        /// The switch uses ordinal, case-sensitive string equality, so "period" or " Period" falls
        /// to the default branch. A null mode also matches no case and throws
        /// UnsupportedModeException.
        /// </summary>
        public IColumnDescriptor CreateDescriptorForMode(string mode)
        {
            switch (mode)
            {
                case "Transaction":
                    return new TransactionModeColumnDescriptor();

                case "Market":
                    // Market mode adds base columns between the property columns and the measure
                    // columns, giving three groups in that order.
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new MarketModeBaseColumnsDescriptor(),
                        new MarketModeMeasureColumnDescriptor()
                    };

                // "MatrixShare" and "Matrix" fall through to the same layout, so both describe
                // identical column sets.
                case "MatrixShare":
                case "Matrix":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new MatrixModeMeasureColumnDescriptor()
                    };

                case "MatrixVariance":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new MatrixVarianceModeMeasureColumnDescriptor()
                    };

                // "Moving" and "Period" share the PeriodMode strategies. All three period modes
                // use the same two descriptors, and the strategy passed in decides which columns
                // each measure gets. Total columns are listed before the per-period columns.
                case "Moving":
                case "Period":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new PeriodModesTotalColumnDescriptor(new PeriodMode.TotalColumnsCreationStrategy()),
                        new PeriodModesPeriodColumnDescriptor(new PeriodMode.PeriodColumnsCreationStrategy())
                    };

                // PeriodStream keeps the same total-then-period order but swaps in its own pair of
                // strategies.
                case "PeriodStream":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new PeriodModesTotalColumnDescriptor(new PeriodStreamMode.TotalColumnsCreationStrategy()),
                        new PeriodModesPeriodColumnDescriptor(new PeriodStreamMode.PeriodColumnsCreationStrategy()),
                    };

                case "PeriodVariance":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new PeriodModesTotalColumnDescriptor(new PeriodVarianceMode.TotalColumnsCreationStrategy()),
                        new PeriodModesPeriodColumnDescriptor(new PeriodVarianceMode.PeriodColumnsCreationStrategy()),
                    };

                case "Stream":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new StreamModeMeasureColumnDescriptor()
                    };

                case "Variance":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new VarianceModeMeasureColumnDescriptor()
                    };

                // Search mode returns a bare PropertyColumnDescriptor, not wrapped in a composite,
                // so no measure columns are described.
                case "Search":
                    return new PropertyColumnDescriptor();

                case "Total":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new TotalModeMeasureColumnDescriptor()
                    };

                case "Custom":
                    return new CompositeColumnDescriptor
                    {
                        new PropertyColumnDescriptor(),
                        new CustomModeMeasureColumnDescriptor()
                    };

                // Adding a mode means adding a case here. Without one, requests for that mode
                // throw UnsupportedModeException with the default exception message.
                default:
                    throw new UnsupportedModeException();
            }
        }
    }
}
