// Stand-in for the outside spreadsheet library "Aspose.Cells": workbooks, sheets, cells, ranges
// and a find, with zero-based row and column numbers, on ClosedXML (whose numbers start at 1).
// The callers' licence calls are kept and change nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class License
    {
        /// <summary>Nothing to license here: the call is accepted and has no effect.</summary>
        public void SetLicense(string licenseName) { }
    }

    public class Workbook
    {
        private readonly XLWorkbook book;

        /// <summary>
        /// ClosedXML opens only Open XML workbooks such as .xlsx, so a binary .xls file fails here,
        /// while Aspose.Cells loads it.
        /// </summary>
        public Workbook(string path)
        {
            book = new XLWorkbook(path);
            Worksheets = new WorksheetCollection(book);
        }

        public WorksheetCollection Worksheets { get; }

        public void Save(string path)
        {
            // ClosedXML writes only Open XML workbooks, whereas Aspose.Cells chooses the file
            // format, .xls included, from the path's extension.
            book.SaveAs(path);
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> sheets;

        internal WorksheetCollection(XLWorkbook book)
        {
            sheets = book.Worksheets.Select(s => new Worksheet(s)).ToList();
        }

        public Worksheet this[int index] { get { return sheets[index]; } }
        public int Count { get { return sheets.Count; } }
        public IEnumerator<Worksheet> GetEnumerator() { return sheets.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Cells = new Cells(sheet);
        }

        public Cells Cells { get; }
    }

    public class Cells
    {
        internal readonly IXLWorksheet Sheet;

        internal Cells(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public Cell this[int row, int column] { get { return new Cell(Sheet.Cell(row + 1, column + 1)); } }

        /// <summary>The range from the first to the last cell holding a value (empty sheet: 0 rows).</summary>
        public Range MaxDisplayRange
        {
            get
            {
                var used = Sheet.RangeUsed();
                if (used == null) return new Range(this, 0, 0, 0, 0);
                return new Range(this, used.FirstRow().RowNumber() - 1, used.FirstColumn().ColumnNumber() - 1, used.RowCount(), used.ColumnCount());
            }
        }

        /// <summary>A whole-row (or, when isVertical, whole-column) range of number rows/columns.</summary>
        public Range CreateRange(int firstIndex, int number, bool isVertical)
        {
            return isVertical
                ? new Range(this, 0, firstIndex, XLHelper.MaxRowNumber, number)
                : new Range(this, firstIndex, 0, number, XLHelper.MaxColumnNumber);
        }

        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(this, firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>Inserts an empty column before column index.</summary>
        public void InsertColumn(int columnIndex)
        {
            Sheet.Column(columnIndex + 1).InsertColumnsBefore(1);
        }

        /// <summary>The first cell (row by row) of the options' area that matches what, or null.</summary>
        public Cell Find(object what, Cell previousCell, FindOptions options)
        {
            var text = what?.ToString() ?? string.Empty;
            var area = options?.Area ?? new CellArea { StartRow = 0, StartColumn = 0, EndRow = MaxDisplayRange.RowCount - 1, EndColumn = MaxDisplayRange.ColumnCount - 1 };
            var started = previousCell == null;
            for (int r = area.StartRow; r <= area.EndRow; r++)
                for (int c = area.StartColumn; c <= area.EndColumn; c++)
                {
                    var cell = this[r, c];
                    if (!started)
                    {
                        started = r == previousCell.Row && c == previousCell.Column;
                        continue;
                    }
                    var value = (options?.LookInType ?? LookInType.Values) == LookInType.Formulas && cell.XL.HasFormula
                        ? cell.XL.FormulaA1 : cell.XL.GetFormattedString();
                    if (Matches(value, text, options?.LookAtType ?? LookAtType.Contains))
                        return cell;
                }
            return null;
        }

        /// <summary>
        /// Comparison always ignores case; Aspose.Cells also does so by default but lets
        /// FindOptions.CaseSensitive turn it on, and this FindOptions has no such setting.
        /// </summary>
        private static bool Matches(string value, string text, LookAtType lookAt)
        {
            switch (lookAt)
            {
                case LookAtType.EntireContent: return string.Equals(value, text, StringComparison.OrdinalIgnoreCase);
                case LookAtType.StartWith: return value.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                case LookAtType.EndWith: return value.EndsWith(text, StringComparison.OrdinalIgnoreCase);
                default: return value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }

    public class Cell
    {
        internal readonly IXLCell XL;

        internal Cell(IXLCell cell)
        {
            XL = cell;
        }

        public int Row { get { return XL.Address.RowNumber - 1; } }
        public int Column { get { return XL.Address.ColumnNumber - 1; } }

        /// <summary>The value: null, string, double, bool, DateTime or TimeSpan.</summary>
        public object Value
        {
            get
            {
                var v = XL.Value;
                if (v.IsBlank) return null;
                if (v.IsText) return v.GetText();
                if (v.IsNumber) return v.GetNumber();
                if (v.IsBoolean) return v.GetBoolean();
                if (v.IsDateTime) return v.GetDateTime();
                if (v.IsTimeSpan) return v.GetTimeSpan();
                return v.ToString();
            }
            set { XL.Value = XLCellValue.FromObject(value); }
        }
    }

    public class Range
    {
        private readonly Cells cells;

        internal Range(Cells cells, int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            this.cells = cells;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public int FirstRow { get; }
        public int FirstColumn { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }

        /// <summary>Copies the values (and formats) of source into this range, from its top-left cell.</summary>
        public void Copy(Range source)
        {
            if (source.RowCount <= 0 || source.ColumnCount <= 0) return;
            var from = source.cells.Sheet.Range(source.FirstRow + 1, source.FirstColumn + 1, source.FirstRow + source.RowCount, source.FirstColumn + source.ColumnCount);
            cells.Sheet.Cell(FirstRow + 1, FirstColumn + 1).CopyFrom(from);
        }
    }

    public enum LookAtType { Contains = 0, StartWith = 1, EndWith = 2, EntireContent = 3 }

    public enum LookInType { Formulas = 0, Values = 1 }

    public struct CellArea
    {
        public int StartRow;
        public int EndRow;
        public int StartColumn;
        public int EndColumn;
    }

    public class FindOptions
    {
        public LookAtType LookAtType { get; set; }
        public LookInType LookInType { get; set; }
        internal CellArea? Area { get; private set; }

        public void SetRange(CellArea area)
        {
            Area = area;
        }
    }
}
