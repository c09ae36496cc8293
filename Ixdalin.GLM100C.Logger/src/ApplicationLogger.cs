/*
 * Appends application events to a comma-separated log file through one shared instance.
 * GetInstance builds that instance on its first call, opening the file in append mode and writing
 * a header row only if the file did not exist before; later calls return the same instance and
 * ignore their path. Both LogAppData overloads go through WriteEventdata, which puts the current
 * local time first and then the event's five fields in the header's column order. The writer stays
 * open until Dispose releases it; the next GetInstance then opens a new instance.
 */
using System;
using System.IO;

namespace Ixdalin.GLM100C.Logger
{
    /// <summary>
    /// Application logger
    /// </summary>
    public class ApplicationLogger
    {
        /// <summary>
        /// Application event entry
        /// </summary>
        public class ApplicationEvent
        {
            /// <summary>
            /// Ctor
            /// </summary>
            public ApplicationEvent(string strModuleName, string strFunctionName, AppEventType appEvent)
                : this(strModuleName, strFunctionName, appEvent, string.Empty, string.Empty)
            {
            }

            public ApplicationEvent(string strModuleName, string strFunctionName, AppEventType appEvent, string strMessage, string strDetails)
            {
                this.ModuleName = strModuleName;
                this.FunctionName = strFunctionName;
                this.EventType = appEvent;
                this.Message = strMessage;
                this.Details = strDetails;
            }

            #region Properties
            /// <summary>
            /// Event type of application
            /// </summary>
            public AppEventType EventType
            {
                set;
                get;
            }
            /// <summary>
            /// Module name
            /// </summary>
            public string ModuleName
            {
                set;
                get;
            }
            /// <summary>
            /// Function name
            /// </summary>
            public string FunctionName
            {
                set;
                get;
            }
            /// <summary>
            /// Detail of data
            /// </summary>
            public string Details
            {
                set;
                get;
            }
            /// <summary>
            /// Message
            /// </summary>
            public string Message
            {
                set;
                get;
            }
            #endregion Properties
        }
        #region Fields
        StreamWriter writer;
        #endregion Fields

        static ApplicationLogger m_oAppLogger;

        public static ApplicationLogger GetInstance(string strPath)
        {
            try
            {
                if (m_oAppLogger == null)
                {
                    // strPath is used only here, so the first caller's path decides the file for
                    // every later caller.
                    m_oAppLogger = new ApplicationLogger(strPath);
                }
            }
            catch (Exception ex)
            {
                // Leaves the field null before the exception goes back to the caller.
                m_oAppLogger = null;
                throw ex;
            }
            return m_oAppLogger;
        }

        private ApplicationLogger(string strPath)
        {
            // Becomes true only when the file does not exist yet. The check runs before the
            // StreamWriter opens, because opening in append mode creates the file and would hide
            // that it is new.
            bool bColumnRequired = false;
            // Check if the file is exits
            if (File.Exists(strPath) == false)
            {
                bColumnRequired = true;
            }
            // Open file
            writer = new StreamWriter(strPath, true);
            // If file was not exits then write heading to the file
            if (bColumnRequired)
            {
                // Create header for each column
                CreateColumnHeader();
            }
        }

        /// <summary>
        /// CReate columns header
        /// </summary>
        private void CreateColumnHeader()
        {
            // The column order here must match the format in WriteEventdata, which writes the
            // timestamp first.
            writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}", "Date Time", "Module Name", "Function Name", "Event Type", "Message", "Details"));
        }

        private void WriteEventdata(ApplicationEvent appEvent)
        {
            // A null event is skipped and nothing is written.
            if (appEvent != null)
            {
                // Fields are joined with commas; a message or details text holding a comma, quote
                // or line break is quoted. For example, module Main, function Load, Begin, message
                // Start and empty details give the current time followed by Main,Load,Begin,Start,
                // with the enum written by name.
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}", DateTime.Now.ToString(), appEvent.ModuleName, appEvent.FunctionName, appEvent.EventType.ToString(), QuoteField(appEvent.Message), QuoteField(appEvent.Details)));
            }
        }

        private static string QuoteField(string strField)
        {
            if (strField == null || strField.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
            {
                return strField;
            }
            return "\"" + strField.Replace("\"", "\"\"") + "\"";
        }

        public void LogAppData(ApplicationEvent appEvent)
        {
            WriteEventdata(appEvent);
        }

        public void LogAppData(string strModuleName, string strFunctionName, AppEventType appEvent, string strMessage, string strDetails)
        {
            // Wraps the separate values in an ApplicationEvent so both overloads share one write
            // path.
            this.WriteEventdata(new ApplicationEvent(strModuleName, strFunctionName, appEvent, strMessage, strDetails));
        }

        public void Dispose()
        {
            if (writer != null)
            {
                // Disposing the StreamWriter flushes any buffered lines and closes the file.
                writer.Dispose();
            }
            writer = null;
            m_oAppLogger = null;
        }
    }
}
