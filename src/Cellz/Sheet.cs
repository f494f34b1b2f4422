using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Cellz
{
    /// <summary>
    /// The cells of a fixed grid: works out what each shows, and saves and loads their text as an
    /// XML workbook.
    /// </summary>
    public class Sheet
    {
        private readonly FSharpFunc<string, Unit> reportError;
        // The cells a recalculation has finished, and those whose formula is being computed.
        private HashSet<Cell> done;
        private HashSet<Cell> pending;

        public Sheet(int columns, int rows, FSharpFunc<string, Unit> reportError)
        {
            this.reportError = reportError;
            this.Rows = new Row[rows];
            for (int row = 0; row < rows; row++)
            {
                Cell[] cells = new Cell[columns];
                for (int col = 0; col < columns; col++)
                {
                    cells[col] = new Cell(this, address.NewAddress(colIndex.NewColIndex(col), rowIndex.NewRowIndex(row)));
                }
                this.Rows[row] = new Row(rowIndex.NewRowIndex(row), cells);
            }
        }

        public Row[] Rows { get; }

        /// <summary>The cell at the address, or null off the sheet.</summary>
        internal Cell cell(address at)
        {
            int row = at.item2.item, col = at.item1.item;
            if (row < 0 || row >= this.Rows.Length || col < 0 || col >= this.Rows[row].Cells.Length) return null;
            return this.Rows[row].Cells[col];
        }

        /// <summary>Text typed into a cell: every shown value follows, and a fault in the cell is
        /// reported.</summary>
        internal void typed(Cell cell, string text)
        {
            cell.setText(text ?? "");
            this.recalculate();
            if (cell.error != null)
            {
                this.reportError.Invoke(cell.error);
            }
        }

        internal void recalculate()
        {
            this.done = new HashSet<Cell>();
            this.pending = new HashSet<Cell>();
            foreach (Row row in this.Rows)
            {
                foreach (Cell cell in row.Cells)
                {
                    this.evaluate(cell);
                    cell.show(cell.error != null ? "#ERR" : cell.number.HasValue && cell.text != "" ? cell.number.Value.ToString(CultureInfo.InvariantCulture) : cell.text);
                }
            }
        }

        private void evaluate(Cell cell)
        {
            if (this.done.Contains(cell)) return;
            if (!this.pending.Add(cell))
            {
                throw new InvalidOperationException(cell.address + " refers to itself, directly or through other cells.");
            }
            cell.error = null;
            try
            {
                double number;
                if (cell.text.StartsWith('='))
                    cell.number = Formula.evaluate(cell.text.Substring(1), cell.address, this);
                else if (cell.text == "")
                    cell.number = 0;
                else
                    cell.number = double.TryParse(cell.text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : (double?)null;
            }
            catch (Exception e)
            {
                cell.error = e.Message;
            }
            this.pending.Remove(cell);
            this.done.Add(cell);
        }

        /// <summary>What the cell at the address counts as in a formula: 0 when empty, else its
        /// number or computed value. Text, and a cell that shows #ERR, throw.</summary>
        internal double number(address at)
        {
            Cell cell = this.cell(at);
            this.evaluate(cell);
            if (cell.error != null)
                throw new InvalidOperationException(at + " shows #ERR.");
            if (!cell.number.HasValue)
                throw new InvalidOperationException(at + " holds text, not a number.");
            return cell.number.Value;
        }

        /// <summary>Writes the cells' text as a workbook: Worksheet Sheet1's Table holds one Row a grid row
        /// and one Cell a column, each with its text as String Data. Trailing empty rows and cells
        /// are left out.</summary>
        public void save(Stream stream)
        {
            FSharpList<Tuple<string, string, string, string>> stringType = FSharpList<Tuple<string, string, string, string>>.Cons(new Tuple<string, string, string, string>("ss", "Type", ExcelXmlWriter.ns, "String"), FSharpList<Tuple<string, string, string, string>>.Empty);
            FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> data = ExcelXmlWriter.writeElement("Data").Invoke(stringType);
            // Both lists are built from their ends, so an empty cell or row counts only once
            // something follows it.
            FSharpList<FSharpFunc<XmlWriter, Unit>> rows = FSharpList<FSharpFunc<XmlWriter, Unit>>.Empty;
            for (int row = this.Rows.Length - 1; row >= 0; row--)
            {
                FSharpList<FSharpFunc<XmlWriter, Unit>> cells = FSharpList<FSharpFunc<XmlWriter, Unit>>.Empty;
                Cell[] rowCells = this.Rows[row].Cells;
                for (int col = rowCells.Length - 1; col >= 0; col--)
                {
                    if (rowCells[col].text == "" && cells.IsEmpty) continue;
                    cells = FSharpList<FSharpFunc<XmlWriter, Unit>>.Cons(ExcelXmlWriter.cell.Invoke(data.Invoke(new ExcelXmlWriter.TextContentWriter(rowCells[col].text))), cells);
                }
                if (cells.IsEmpty && rows.IsEmpty) continue;
                rows = FSharpList<FSharpFunc<XmlWriter, Unit>>.Cons(ExcelXmlWriter.row.Invoke(new ExcelXmlWriter.SequenceWriter(cells)), rows);
            }
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                // Excel reads a sheet's rows only from its Table.
                FSharpFunc<XmlWriter, Unit> table = ExcelXmlWriter.writeElement("Table").Invoke(FSharpList<Tuple<string, string, string, string>>.Empty).Invoke(new ExcelXmlWriter.SequenceWriter(rows));
                ExcelXmlWriter.workbook.Invoke(ExcelXmlWriter.worksheet.Invoke(table)).Invoke(writer);
            }
        }

        /// <summary>Reads a workbook's first sheet row by row and cell by cell into the cells'
        /// text, and empties every cell it does not fill. A file that is no such workbook throws
        /// and leaves the sheet as it was.</summary>
        public void load(Stream stream)
        {
            XNamespace ss = ExcelXmlWriter.ns;
            XElement root = XDocument.Load(stream, LoadOptions.PreserveWhitespace).Root;
            if (root.Name != ss + "Workbook")
            {
                throw new FormatException("The file is not an XML workbook: its root element is " + root.Name.LocalName + ".");
            }
            // A row or cell with ss:Index, as Excel writes after a gap, stands at that one-based
            // place; the next one follows it. What falls off the grid is dropped.
            string[][] texts = this.Rows.Select(row => new string[row.Cells.Length]).ToArray();
            int nextRow = 0;
            foreach (XElement row in root.Elements(ss + "Worksheet").Take(1).Descendants(ss + "Row"))
            {
                int rowAt = (int?)row.Attribute(ss + "Index") - 1 ?? nextRow, nextCol = 0;
                nextRow = rowAt + 1;
                foreach (XElement cell in row.Elements(ss + "Cell"))
                {
                    int colAt = (int?)cell.Attribute(ss + "Index") - 1 ?? nextCol;
                    nextCol = colAt + 1;
                    if (rowAt < texts.Length && colAt < texts[rowAt].Length) texts[rowAt][colAt] = (string)cell.Element(ss + "Data") ?? "";
                }
            }
            for (int row = 0; row < this.Rows.Length; row++)
            {
                Cell[] cells = this.Rows[row].Cells;
                for (int col = 0; col < cells.Length; col++)
                {
                    cells[col].setText(texts[row][col] ?? "");
                }
            }
            this.recalculate();
        }
    }
}
