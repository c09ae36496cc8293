/*
 * Exports a list of objects to a new Excel workbook through COM interop and then shows that
 * workbook to the user. GenerateReport drives the work: CreateExcelRef starts Excel and picks the
 * first worksheet, FillSheet writes the public property names of T in bold as row 1 and each
 * object's property values in the rows below, and OpenReport makes Excel visible. The COM objects
 * live in fields because the steps share them, and SetHeaderStyle styles whatever range the last
 * write left in m_range. The finally block in GenerateReport passes every field to ReleaseObject,
 * whether the export succeeded or threw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using Ixdalin.GLM100C.Logger;
using System.Runtime.InteropServices;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Column names and cell values come from reflection over the public properties of T.
    /// </summary>
    public class OpenExcel<T, U> where T : class where U : List<T>
    {
        /// <summary>
        /// The caller must set this before calling GenerateReport; a null or empty list makes
        /// GenerateReport do nothing but log.
        /// </summary>
        public List<T> dataToPrint;
        /// <summary>
        /// Passed wherever a COM method takes an optional argument that is left out.
        /// </summary>
        object optionalValue = Missing.Value;

        Application m_excelApp;
        Workbooks m_books;
        _Workbook m_book;
        Sheets m_sheets;
        _Worksheet m_sheet;
        Range m_range;
        Font m_font;

        public void GenerateReport()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            try
            {


                // When this check fails, Excel is never started, and the finally block then gets
                // only null fields, which ReleaseObject skips.
                if ((dataToPrint != null) && (dataToPrint.Count > 0))
                {
                    //Display the wait cursor
                    Mouse.SetCursor(Cursors.Wait);

                    //Creating the Excel ref
                    CreateExcelRef();

                    //Writing the data into the excel sheet
                    FillSheet();

                    //Opening the excel sheet
                    OpenReport();

                    //Reset the cursor
                    Mouse.SetCursor(Cursors.Arrow);
                }

            }

            catch (Exception exp)
            {
                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXCEPTION, exp.Message, exp.StackTrace));

                // Restores the cursor before rethrowing, because the reset after OpenReport is
                // skipped when an earlier step throws.
                Mouse.SetCursor(Cursors.Arrow);
                throw;
            }

            finally
            {
                //release com objects to fully kill excel process from running in the background
                ReleaseObject(m_font);
                // Objects are released from the innermost (font, range) out to the application,
                // the reverse of the order CreateExcelRef and the writes acquired them.
                ReleaseObject(m_range);
                ReleaseObject(m_sheet);
                ReleaseObject(m_sheets);
                ReleaseObject(m_book);
                ReleaseObject(m_books);
                ReleaseObject(m_excelApp);
            }

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }
        /// <summary>
        /// Until this point the new Excel instance runs hidden; making it visible leaves the
        /// finished workbook open for the user.
        /// </summary>
        private void OpenReport()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            //open the excel sheet
            m_excelApp.Visible = true;

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        /// <summary>
        /// The header must be written first, because its returned property names decide which
        /// properties WriteData reads and in what column order.
        /// </summary>
        private void FillSheet()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            //set the header and return the names
            object[] header = CreateHeader();

            //write to the workbook
            WriteData(header);

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        /// <summary>
        /// Builds all cells in one rows-by-columns array so a single Value2 assignment writes them.
        /// For example, 3 objects with 4 properties make a 3×4 array written to A2:D4, and the
        /// autofit covers A1:D4, which is 4 rows including the header.
        /// </summary>
        private void WriteData(object[] header)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            //create a 2d array
            object[,] data = new object[dataToPrint.Count, header.Length];

            //fill the data
            for (int i = 0; i < dataToPrint.Count; i++)
            {
                T obj = dataToPrint[i];

                for (int j = 0; j < header.Length; j++)
                {
                    // Reads the property named by the header from obj; the names came from
                    // GetProperties on the same type T, so each one is a property of the object.
                    object value = typeof(T).InvokeMember(header[j].ToString(), BindingFlags.GetProperty, null, obj, null);

                    // A null property becomes an empty cell, and every other value is written as
                    // its ToString text.
                    data[i, j] = (value == null) ? "" : value.ToString();
                }
            }

            //write the data
            AddExcelRows("A2", dataToPrint.Count, header.Length, data);

            //autofit columns
            AutoFitColumns("A1", (dataToPrint.Count + 1), header.Length);

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        /// <summary>
        /// Callers start at A1 and count the header row in rowCount, so the header widths also
        /// count toward each column width.
        /// </summary>
        private void AutoFitColumns(string startRange, int rowCount, int colCount)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            // Range with one address gives a single cell, and Resize grows it to rowCount by
            // colCount from that corner.
            m_range = m_sheet.Range[startRange, optionalValue];
            m_range = m_range.Resize[rowCount, colCount];

            m_range.Columns.AutoFit();

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        private object[] CreateHeader()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            // The order of this array fixes the column order, and WriteData relies on the same
            // returned array, so headers and values line up.
            PropertyInfo[] infos = (typeof(T)).GetProperties();

            List<object> headerList = new List<object>();

            for (int i = 0; i < infos.Length; i++)
            {
                headerList.Add(infos[i].Name);
            }

            object[] header = headerList.ToArray();

            // Writes the names as one row at A1; this leaves m_range pointing at the header, which
            // SetHeaderStyle needs, so these two calls must stay in this order.
            AddExcelRows("A1", 1, header.Length, header);

            SetHeaderStyle();

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));

            return header;
        }

        private void SetHeaderStyle()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            // m_range here is the header range set by the AddExcelRows call just before; any other
            // caller would bold whatever range was written last.
            m_font = m_range.Font;

            m_font.Bold = true;

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        /// <summary>
        /// values must fit rowCount by colCount: a one-dimensional array fills a single row, as the
        /// header does, and a two-dimensional array fills the data block.
        /// </summary>
        private void AddExcelRows(string startRange, int rowCount, int colCount, object values)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            // Overwrites the shared m_range field, so only the most recently written range is held
            // when GenerateReport releases its objects.
            m_range = m_sheet.Range[startRange, optionalValue];
            m_range = m_range.Resize[rowCount, colCount];

            m_range.Value2 = values;

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }

        private void CreateExcelRef()
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            // Starts a new Excel instance instead of attaching to a running one; the workbook
            // added next is empty.
            m_excelApp = new Application();
            m_books = m_excelApp.Workbooks;
            m_book = m_books.Add(optionalValue);
            m_sheets = m_book.Worksheets;
            // Excel collections are 1-based, so item 1 is the first worksheet of the new workbook.
            m_sheet = (_Worksheet)m_sheets.get_Item(1);

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }
        private void ReleaseObject(object obj)
        {
            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.ENTERED));

            try
            {
                // Null fields, from steps that never ran, and non-COM objects are skipped without
                // error.
                if (obj != null && Marshal.IsComObject(obj))
                    Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXCEPTION, ex.Message, ex.StackTrace));

                obj = null;
                // A failed release is logged and rethrown, so inside GenerateReport's finally it
                // stops the release of the remaining fields.
                throw;
            }
            finally
            {
                // Runs after every release attempt, even a failed one, so a collection happens
                // once per object passed in.
                GC.Collect();
            }

            if (App.EnableAppLogger)
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.EXITED));
        }
    }
}
