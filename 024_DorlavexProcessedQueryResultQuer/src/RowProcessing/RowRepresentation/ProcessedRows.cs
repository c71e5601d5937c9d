/*
 * Holds what a rows provider builds: the list of rows and the subset of them wrapped as
 * DerivedRows for later repositioning. Both lists are required, and a null list throws
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Models.TableResult;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    class ProcessedRows
    {
        public ProcessedRows(List<Row> rows, List<DerivedRow> derivedRows)
        {
            Value = rows ?? throw new ArgumentNullException(nameof(rows));
            DerivedRowsSubset = derivedRows ?? throw new ArgumentNullException(nameof(derivedRows));
        }

        public List<DerivedRow> DerivedRowsSubset { get; }

        public List<Row> Value { get; }
    }
}
