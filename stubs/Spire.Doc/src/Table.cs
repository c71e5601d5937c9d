// Stand-in for Spire.Doc.Table, TableRow, TableCell and CellCollection over Open XML WordprocessingML table elements.
using System.Collections.Generic;
using System.Linq;
using Spire.Doc.Documents;
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    /// <summary>
    /// Each object builds its Open XML element and appends it to its parent at once; a new table is
    /// always 100% wide (Pct 5000, in fiftieths of a percent), and showBorder adds half-point
    /// single borders (size 4, in eighths of a point).
    /// </summary>
    public class Table
    {
        public Table(Document document, bool showBorder = false)
        {
            Document = document;
            XL = new W.Table();
            var properties = new W.TableProperties(new W.TableWidth { Type = W.TableWidthUnitValues.Pct, Width = "5000" });
            if (showBorder)
            {
                properties.AppendChild(new W.TableBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 }));
            }
            XL.AppendChild(properties);
        }

        internal W.Table XL { get; }

        public Document Document { get; }

        public List<TableRow> Rows { get; } = new List<TableRow>();

        /// <summary>Adds a row at the end of the table with the given number of empty cells.</summary>
        public TableRow AddRow(int columnsCount)
        {
            var row = new TableRow(this, columnsCount);
            XL.AppendChild(row.XL);
            Rows.Add(row);
            return row;
        }
    }

    public class TableRow
    {
        internal TableRow(Table table, int columnsCount)
        {
            Table = table;
            XL = new W.TableRow();
            var cells = new List<TableCell>();
            for (var i = 0; i < columnsCount; i++)
            {
                var cell = new TableCell(this);
                XL.AppendChild(cell.XL);
                cells.Add(cell);
            }
            Cells = new CellCollection(cells);
        }

        internal W.TableRow XL { get; }

        public Table Table { get; }

        public CellCollection Cells { get; }
    }

    public class CellCollection
    {
        private readonly List<TableCell> _cells;

        internal CellCollection(List<TableCell> cells)
        {
            _cells = cells;
        }

        public int Count => _cells.Count;

        public TableCell this[int index] => _cells[index];
    }

    public class TableCell
    {
        internal TableCell(TableRow row)
        {
            Row = row;
            XL = new W.TableCell(new W.TableCellProperties());
            CellFormat = new CellFormat(XL.TableCellProperties);
        }

        internal W.TableCell XL { get; }

        public TableRow Row { get; }

        public CellFormat CellFormat { get; }

        public Paragraph AddParagraph()
        {
            var paragraph = new Paragraph();
            XL.AppendChild(paragraph.XL);
            return paragraph;
        }

        /// <summary>Word needs a paragraph in every cell; the .docx writer adds an empty one where none was added.</summary>
        internal static void EnsureParagraph(W.TableCell cell)
        {
            if (!cell.Elements<W.Paragraph>().Any())
            {
                cell.AppendChild(new W.Paragraph());
            }
        }
    }
}
