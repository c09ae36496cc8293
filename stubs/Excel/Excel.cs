/*
 * Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program, not served here): only the
 * members the program calls. A workbook keeps the cells written to its sheets, so a run can read them
 * back; SaveAs writes the first sheet as comma-separated text to the file named, and the active cell
 * follows Select. Formatting (fonts, alignment, number formats, column widths) is accepted and ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Each Range here is only a sheet, a top left cell and a size; the values live in their
    /// worksheet's dictionary, keyed by row and column, so all ranges over a cell share its value.
    /// </summary>
    public enum XlWBATemplate { xlWBATWorksheet = -4167 }

    public enum XlHAlign { xlHAlignLeft = -4131 }

    public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Always 0 here, where Excel gives the handle of its main window.
        /// </summary>
        public int Hwnd { get { return 0; } }

        /// <summary>The selected cell of the last workbook added.</summary>
        public Range ActiveCell { get; internal set; }

        /// <summary>The cells of the active sheet, by row and column from 1.</summary>
        public Cells Cells { get { return new Cells(ActiveCell.Sheet); } }

        /// <summary>Ends the host program; nothing runs behind the stand-in, so nothing is left to end.</summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        private readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public Workbook Add(object template)
        {
            Workbook book = new Workbook(application);
            application.ActiveCell = new Range((Worksheet)book.Worksheets[1], 1, 1, 1, 1);
            return book;
        }
    }

    public class _Workbook
    {
        public Sheets Worksheets { get; protected set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            Worksheet sheet = (Worksheet)Worksheets[1];
            int rows = sheet.Values.Keys.Select(k => k.Item1).DefaultIfEmpty(0).Max();
            int cols = sheet.Values.Keys.Select(k => k.Item2).DefaultIfEmpty(0).Max();
            File.WriteAllLines((string)Filename, Enumerable.Range(1, rows).Select(r =>
                string.Join(",", Enumerable.Range(1, cols).Select(c => Convert.ToString(sheet.Get(r, c))))));
        }

        /// <summary>
        /// Does nothing here, even with SaveChanges true, where Excel saves the workbook before
        /// closing it.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application application)
        {
            Worksheets = new Sheets(new Worksheet(application));
        }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(params Worksheet[] sheets)
        {
            this.sheets = sheets.ToList();
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public object this[int index] { get { return sheets[index - 1]; } }

        public object get_Item(object index)
        {
            return sheets[Convert.ToInt32(index) - 1];
        }
    }

    public class _Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> Values = new Dictionary<Tuple<int, int>, object>();

        public string Name { get; set; }

        /// <summary>A range by its top left cell's address, such as "A1".</summary>
        public RangeByAddress Range { get { return new RangeByAddress((Worksheet)this); } }

        internal Application Application { get; set; }

        /// <summary>The value of a cell, by row and column from 1.</summary>
        public object Get(int row, int column)
        {
            object value;
            return Values.TryGetValue(Tuple.Create(row, column), out value) ? value : null;
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(Application application)
        {
            Name = "Sheet1";
            Application = application;
        }
    }

    public class RangeByAddress
    {
        private readonly Worksheet sheet;

        internal RangeByAddress(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// The second argument is ignored, so the range is always the single cell named first,
        /// where Excel spans from the first cell to the second.
        /// </summary>
        public Range this[object cell, object other]
        {
            get
            {
                string address = ((string)cell).ToUpperInvariant();
                string letters = new string(address.TakeWhile(char.IsLetter).ToArray());
                int column = letters.Aggregate(0, (sum, letter) => sum * 26 + letter - 'A' + 1);
                return new Range(sheet, int.Parse(address.Substring(letters.Length)), column, 1, 1);
            }
        }
    }

    public class Cells
    {
        private readonly Worksheet sheet;

        internal Cells(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[int row, int column] { get { return new Range(sheet, row, column, 1, 1); } }
    }

    public class Resize
    {
        private readonly Range range;

        internal Resize(Range range)
        {
            this.range = range;
        }

        public Range this[int rows, int columns] { get { return new Range(range.Sheet, range.Row, range.Column, rows, columns); } }
    }

    public class Font
    {
        public bool Bold { get; set; }
    }

    public class Range
    {
        private readonly int rows;
        private readonly int columns;

        internal Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            Sheet = sheet;
            Row = row;
            Column = column;
            this.rows = rows;
            this.columns = columns;
            Font = new Font();
        }

        internal Worksheet Sheet { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public Font Font { get; private set; }

        public Range Columns { get { return this; } }

        public object HorizontalAlignment { get; set; }

        public object NumberFormat { get; set; }

        public Resize Resize { get { return new Resize(this); } }

        /// <summary>The cell to the right.</summary>
        public Range Next { get { return new Range(Sheet, Row, Column + 1, 1, 1); } }

        /// <summary>A single value fills the range; a two-dimensional array is written cell by cell.</summary>
        public object Value
        {
            // Only the top left cell's value comes back, even for a larger range, where Excel
            // gives a two-dimensional array.
            get { return Sheet.Get(Row, Column); }
            set
            {
                Array array = value as Array;
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < columns; c++)
                    {
                        object cell = array == null ? value : array.Rank == 2 ? array.GetValue(r, c) : array.GetValue(c);
                        Sheet.Values[Tuple.Create(Row + r, Column + c)] = cell;
                    }
                }
            }
        }

        public object Value2 { get { return Value; } set { Value = value; } }

        /// <summary>
        /// A formula is stored and read back as its text, not evaluated as Excel would.
        /// </summary>
        public object Formula { get { return Value; } set { Value = value; } }

        public void AutoFit()
        {
        }

        public void Select()
        {
            Sheet.Application.ActiveCell = this;
        }
    }
}
