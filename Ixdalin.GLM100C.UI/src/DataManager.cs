/*
 * Reads measurement rows from a workbook file beside the executable into MeasurementData objects,
 * and exports the rows of a WPF DataGrid to a new Excel workbook. GetData uses the Jet OLE DB
 * provider and needs no running Excel. GenerateExcel drives an Excel instance through Office
 * interop, then either saves and closes the workbook or leaves it visible for the user. The export
 * helpers share the workbook objects through fields: AddExcelRows and AutoFitColumns each leave
 * their target range in m_Range, and GenerateExcel formats that range right after each call. When
 * App.EnableAppLogger is set, each method logs start, end and error events.
 */
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Ixdalin.GLM100C.Logger;
using static Ixdalin.GLM100C.Logger.ApplicationLogger;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Data manager to manage and operate with reading from Database.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// COM objects for the current export; GenerateExcel assigns them before any helper runs,
        /// because AddExcelRows and AutoFitColumns read m_WorkSheet.
        /// </summary>
        private Application m_XlApp;
        private Workbook m_WorkBook;
        private Worksheet m_WorkSheet;
        /// <summary>
        /// Holds the block that the last helper wrote or fitted; GenerateExcel styles it
        /// immediately after each helper call, so another helper call in between would move that
        /// formatting to a different block.
        /// </summary>
        private Range m_Range;

        /// <summary>
        /// Returns every distinct row of Sheet1, mapped by column position to MeasurementData, or
        /// an empty list when the sheet has no data rows; any read or conversion error is logged
        /// and rethrown.
        /// </summary>
        public List<MeasurementData> GetData()
        {
            if (App.EnableAppLogger)
            {
                //Application started functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }

            List<MeasurementData> customers = new List<MeasurementData>();
            // Holds only the file path, which goes into the data source part of the connection
            // string below; for example, a base directory of C:\App\ gives C:\App\GLM100C.xls.
            string connectionString = AppDomain.CurrentDomain.BaseDirectory + "GLM100C.xls";

            // HDR=YES treats the first sheet row as column names, so it never comes back as data;
            // IMEX=1 makes the provider read mixed-type columns as text, which is why the mapping
            // below parses strings.
            OleDbConnection objConnection = new OleDbConnection("provider=Microsoft.Jet.OLEDB.4.0;"
                                                                + "data source=" + connectionString + ";Extended Properties=\"Excel 8.0;"
                                                                + "HDR=YES;IMEX=1;\"");
            // Opened before the try, so a failure here reaches the caller without an Error event
            // being logged.
            objConnection.Open();

            // DISTINCT drops rows that match in every column, so a repeated measurement row
            // appears only once.
            OleDbDataAdapter objAdapter = new OleDbDataAdapter("SELECT DISTINCT * FROM [Sheet1$]", objConnection);
            try
            {
                System.Data.DataTable dtGoldRates = new System.Data.DataTable();
                objAdapter.Fill(dtGoldRates);
                // With zero data rows, the empty list created above is returned unchanged.
                if (dtGoldRates.Rows.Count > 0)
                {
                    // Columns are taken by position, not header: 0 serial index, 1 value text, 2
                    // unit text, 3 date, 4 time. A time-only text such as 10:30:00 parses to that
                    // time on the current date. int.Parse throws on a blank or non-integer first
                    // cell, which aborts the whole read.
                    customers = dtGoldRates.Rows.Cast<DataRow>().Select(row => new MeasurementData
                    {
                        SerialNumIndex = int.Parse(row[0].ToString()),
                        ColMeasurementData = row[1].ToString(),
                        ColMeasurementUnitType = row[2].ToString(),
                        ColDate = Convert.ToDateTime(row[3]),
                        ColTime = Convert.ToDateTime(row[4].ToString())

                    }).ToList();
                }

                if (App.EnableAppLogger)
                {
                    //Application ended functionality.
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.AppEnded,
                                                                  string.Empty,
                                                                  string.Empty));
                }

                return customers;
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    //Application error functionality.
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.Error,
                                                                  ex.Message,
                                                                  ex.StackTrace));
                }

                // The finally block still runs after this, so the connection is closed even when
                // the error is passed on.
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so the workbook file is not left open by the
                // provider.
                objConnection.Close();
                objConnection.Dispose();
                objAdapter.Dispose();
            }
        }

        /// <summary>
        /// Writes a header row from dataGridColumnHeaderList, then one row per grid item. The
        /// column count comes from the headers, and column j is filled from the j-th remaining
        /// MeasurementData property, so the headers must follow that property order. With
        /// IsSaveRequired the workbook is saved to fileName and closed; otherwise Excel is shown
        /// with the unsaved workbook.
        /// </summary>
        public void GenerateExcel(List<string> dataGridColumnHeaderList, DataGrid dataGrid, bool IsSaveRequired, string fileName = "GLM100C")
        {
            if (App.EnableAppLogger)
            {
                //Application started functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }
            try
            {
                // Starts a separate Excel instance with a workbook of one worksheet, which becomes
                // the sheet for all later writes.
                m_XlApp = new Application();
                m_WorkBook = m_XlApp.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);
                m_WorkSheet = (Worksheet)m_WorkBook.Worksheets[1];


                m_WorkSheet.Name = App.ResourceManager.GetString("SheetName");
                int cGCount = dataGridColumnHeaderList.Count;

                // The header goes in as a one-row block starting at A1; for example, 5 headers
                // fill A1:E1. m_Range is then exactly that block, so only the header turns bold.
                AddExcelRows("A1", 1, cGCount, dataGridColumnHeaderList.ToArray());
                m_Range.Font.Bold = true;


                // ColIndex and ColFloatMeasurementData are skipped so the rest line up with grid
                // columns; their order is whatever GetProperties returns.
                PropertyInfo[] fullProperties = typeof(MeasurementData).GetProperties();
                PropertyInfo[] properties = new PropertyInfo[fullProperties.Length - 1];
                int k = 0;
                for (int i = 0; i < fullProperties.Length; i++)
                {
                    if (fullProperties[i].Name != "ColIndex" && fullProperties[i].Name != "ColFloatMeasurementData")
                    {
                        properties[k] = fullProperties[i];
                        k = k + 1;
                    }
                }

                // All cells are gathered in one two-dimensional array and written in a single
                // assignment, rather than one interop call per cell.
                object[,] valueArray = new object[dataGrid.Items.Count, cGCount];
                string item = null;

                for (int i = 0; i < dataGrid.Items.Count; i++)
                {
                    var t = dataGrid.Items[i];

                    for (int j = 0; j < cGCount; j++)
                    {
                        // Each grid item must be a MeasurementData, because the property is read
                        // from it by name through reflection and turned into text.
                        item = typeof(MeasurementData).InvokeMember(properties[j].Name, BindingFlags.GetProperty, null, t, null).ToString();

                        // A serial index of 0 is written as
                        // IntToStringConverter.CONSTANT_SERIAL_INDEX instead of the digit.
                        if (properties[j].Name == "SerialNumIndex" && item == "0")
                        {
                            item = IntToStringConverter.CONSTANT_SERIAL_INDEX;
                        }

                        if (properties[j].Name == "ColDate")
                        {
                            // The text round-trips through DateTime in the current culture and
                            // keeps only the short date, dropping the time part.
                            item = Convert.ToDateTime(item).ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                        }

                        if (properties[j].Name == "ColTime")
                        {
                            // Keeps only the time of day, in the current culture's long time
                            // pattern.
                            item = Convert.ToDateTime(item).ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
                        }


                        valueArray[i, j] = item == null ? "" : item.ToString();
                    }
                }
                // The data block starts under the header; for example, 3 items with 5 columns fill
                // A2:E4.
                AddExcelRows("A2", dataGrid.Items.Count, cGCount, valueArray);

                // Item i sits on sheet row i+2 because row 1 is the header, so item 0 maps to D2
                // and E2. Column D is assigned again through Formula, and column E gets a time
                // number format.
                for (int i = 0; i < dataGrid.Items.Count; i++)
                {
                    m_WorkSheet.Range["D" + (i + 2), Type.Missing].Formula = valueArray[i, 3];
                    m_WorkSheet.Range["E" + (i + 2), Type.Missing].NumberFormat = "[$-F400]h:mm:ss AM/PM";
                }

                // The row count is one higher to include the header, so m_Range then covers every
                // written cell for the left alignment that follows.
                AutoFitColumns("A1", dataGrid.Items.Count + 1, cGCount);
                m_Range.Columns.HorizontalAlignment = XlHAlign.xlHAlignLeft;

                if (IsSaveRequired)
                {
                    // The check is case-sensitive. A name ending in ".xls" is saved in the older
                    // binary format; any other name, including the default "GLM100C", is saved as
                    // an Open XML workbook.
                    if (fileName.EndsWith(".xls"))
                    {
                        m_WorkBook.SaveAs(fileName, XlFileFormat.xlWorkbookNormal, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        m_WorkBook.SaveAs(fileName, XlFileFormat.xlOpenXMLWorkbook, Type.Missing,
                       Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange,
                       Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }

                    m_WorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                }
                else
                {
                    // Excel stays running and visible, so the user takes over the unsaved
                    // workbook; the finally block below checks Visible and does not quit it.
                    m_XlApp.Visible = true;
                }

            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    //Application error functionality.
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.Error,
                                                                  ex.Message,
                                                                  ex.StackTrace));
                }

                // A bare rethrow keeps the original stack trace; the end event below is then not
                // logged.
                throw;
            }
            finally
            {
                // A saved or failed export leaves no hidden Excel behind; a shown one stays open.
                if (m_XlApp != null && !m_XlApp.Visible)
                {
                    m_XlApp.Quit();
                }
                // Releases the interop references from sheet up to application in every case; a
                // visible Excel window remains open for the user.
                ReleaseObject(m_WorkSheet);
                ReleaseObject(m_WorkBook);
                ReleaseObject(m_XlApp);
            }

            // Reached only when the export finished without an exception.
            if (App.EnableAppLogger)
            {
                //Application ended functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppEnded,
                                                              string.Empty,
                                                              string.Empty));
            }

        }

        /// <summary>
        /// Writes values into a block of rowCount by colCount cells anchored at startRange and
        /// leaves that block in m_Range. values is either a one-dimensional array for a single row
        /// or a two-dimensional array matching the block size.
        /// </summary>
        private void AddExcelRows(string startRange, int rowCount, int colCount, object values)
        {
            if (App.EnableAppLogger)
            {
                //Application started functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }

            // Starts from a single cell and resizes it; for example, "A2" with 3 rows and 5
            // columns gives A2:E4.
            m_Range = m_WorkSheet.Range[startRange, Type.Missing];
            m_Range = m_Range.Resize[rowCount, colCount];
            m_Range.Value = values;

            if (App.EnableAppLogger)
            {
                //Application ended functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppEnded,
                                                              string.Empty,
                                                              string.Empty));
            }
        }

        /// <summary>
        /// Fits column widths to the content of the block anchored at startRange, and leaves that
        /// block in m_Range for the caller's formatting.
        /// </summary>
        private void AutoFitColumns(string startRange, int rowCount, int colCount)
        {
            if (App.EnableAppLogger)
            {
                //Application started functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }

            m_Range = m_WorkSheet.Range[startRange, Type.Missing];
            m_Range = m_Range.Resize[rowCount, colCount];
            m_Range.Columns.AutoFit();

            if (App.EnableAppLogger)
            {
                //Application ended functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppEnded,
                                                              string.Empty,
                                                              string.Empty));
            }
        }

        /// <summary>
        /// Releases the runtime wrapper of a COM object; a non-COM argument is passed over. Release
        /// errors are logged and rethrown.
        /// </summary>
        private void ReleaseObject(Object obj)
        {
            if (App.EnableAppLogger)
            {
                //Application started functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }

            try
            {
                if (Marshal.IsComObject(obj))
                    Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    //Application error functionality.
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.Error,
                                                                  ex.Message,
                                                                  ex.StackTrace));
                }

                obj = null;
                throw;
            }
            finally
            {
                // Runs even when the release fails, so wrappers that are no longer referenced can
                // be collected and finalized.
                GC.Collect();
            }

            if (App.EnableAppLogger)
            {
                //Application ended functionality.
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppEnded,
                                                              string.Empty,
                                                              string.Empty));
            }

        }
    }

}
