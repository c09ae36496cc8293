using System;
using System.IO; 
namespace Ixdalin.GLM100C.Logger
{
    /// <summary>
    /// Describes Application-Event
    /// </summary>
    public enum AppEventType
    {
        Begin = 1,
        End,
        Exception
    };

    /// <summary>
    /// Class writing Application-events into a log file
    /// </summary>
    public class ApplicationLogger
    {
        //Stream-writer
        private StreamWriter writer;
        //Private Static member of the Singleton Class
        private static ApplicationLogger m_oAppLogger;

        #region Constructor/Destructor

        /// <summary>
        /// Getting the Static object of the class
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static ApplicationLogger GetInstance(string strPath)
        {
            try
            {
                if (m_oAppLogger == null)
                {
                    m_oAppLogger = new ApplicationLogger(strPath);
                }
            }
            catch (Exception ex)
            {
                m_oAppLogger = null;
                throw ex;
            }
            return m_oAppLogger;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strPath"></param>
        private ApplicationLogger(string strPath)
        {
            bool bColumnRequired = false;
            //First appEvent of the app so Creating headers
            if (!File.Exists(strPath))
            {
                bColumnRequired = true;
            }

            writer = new StreamWriter(strPath, true);
            if (bColumnRequired)
            {
                CreateColumnHeader();
            }
        }

        /// <summary>
        /// Creates Initial LayOut
        /// </summary>
        private void CreateColumnHeader()
        {
            writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}", "Date Time", 
                                                                      "Module Name", 
                                                                      "Function Name",
                                                                      "Event Type",
                                                                      "Message",
                                                                      "Details"));
        }

        #endregion
        
        /// <summary>
        /// Data to be written
        /// </summary>
        public class ApplicationEvent
        {

            public ApplicationEvent(string strModuleName, string strFunctionName, AppEventType appEvent, string strMessage, string strDetails)
            {
                ModuleName = strModuleName;
                FunctionName = strFunctionName;
                EventType = appEvent;
                Message = strMessage;
                Details = strDetails;
            }            

            //Event Type
            public AppEventType EventType
            {
                get;
                set;
            }

            //Name of Module , where event occured
	        public string ModuleName
	        {
		        get;
		        set;
	        }

            //Name of Function , where event occured
            public string FunctionName
            {
                get;
                set;
            }

            //Details of Error/Exceptions appEvent
            public string Details
            {
                get;
                set;
            }
            //Message 
            public string Message
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Writes the event data into log file
        /// </summary>
        /// <param name="appEvent"></param>
        private void WriteEventdata(ApplicationEvent appEvent)
        {
            if (appEvent != null)
            {
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}", DateTime.Now.ToString(),
                                                                    appEvent.ModuleName,
                                                                    appEvent.FunctionName,
                                                                    appEvent.EventType.ToString(),
                                                                    appEvent.Message,
                                                                    appEvent.Details));

            }

        }

        /// <summary>
        /// Log the AppDetails
        /// </summary>
        /// <param name="appEvent"></param>
        public void LogAppData(ApplicationEvent appEvent)
        {
            WriteEventdata(appEvent);
        }

        /// <summary>
        /// Log the AppDetails
        /// </summary>
        /// <param name="strModuleName"></param>
        /// <param name="strFunctionName"></param>
        /// <param name="appEvent"></param>
        /// <param name="strMessage"></param>
        /// <param name="strDetails"></param>
        public void LogAppData(string strModuleName, string strFunctionName, AppEventType appEvent, string strMessage, string strDetails)
        {
            WriteEventdata(new ApplicationEvent(strModuleName, strFunctionName, appEvent, strMessage, strDetails));
        }

        /// <summary>
        /// Disposing the Stream Writer
        /// </summary>
        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
            }
            writer = null;
        }
    }
 

    /// <summary>
    /// Describes Type of Communication
    /// </summary>
    public enum CommunicationOperations
    {
        Request = 1,
        Response
    };

    /// <summary>
    /// Class Describing Communication Protocols between UI and Back End
    /// </summary>
    public class CommunicationLogger:IDisposable
    {
        //Singleton Class
        private static CommunicationLogger m_oCommLogger = null;
        //Stream-Writer to Write Commands into file
        private StreamWriter writer;
        //EndString
        private static string EndString = ",";
        //Space String
        private static string SpaceString = " ";
        //Length String
        private static string LengthString = "Length: ";
        //Data/Time String
        private static string DateTimeString = "Date/Time: ";

        /// <summary>
        /// static instance of this object
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static CommunicationLogger GetInstance(string strPath)
        {
            try
            {
                if (m_oCommLogger == null)
                {
                    m_oCommLogger = new CommunicationLogger(strPath);
                }
            }
            catch (Exception ex)
            {
                m_oCommLogger = null;
                throw ex;
            }
            return m_oCommLogger;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strPath"></param>
        private CommunicationLogger(string strPath)
        {
            writer = new StreamWriter(strPath, true);
        }

        /// <summary>
        /// Logging The Command
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="bytData"></param>
        public void LogCommand(CommunicationOperations operation, byte[] bytData)
        {
            //Building Data-String
            string strData = string.Empty;
            //default-Zero length
            string strLength = "0";
            if (bytData != null)
            {
                int iLength = bytData.Length;
                if (iLength > 0)
                {
                    strLength = iLength.ToString();
                    foreach (byte bytValue in bytData)
                    {
                        strData += bytValue.ToString() + SpaceString;
                    }
                }
            }

            writer.WriteLine(operation.ToString() + EndString +
                             SpaceString + LengthString + strLength + SpaceString +
                             DateTimeString + DateTime.Now.ToString());
            writer.WriteLine(strData);
            writer.WriteLine();
        }

        /// <summary>
        /// Logging the Message
        /// </summary>
        /// <param name="message"></param>
        public void LogMessage(string message)
        {
            writer.WriteLine(message + EndString+ SpaceString + DateTime.Now.ToString());
            writer.WriteLine();
        }

        /// <summary>
        /// Disposing the Stream Writer
        /// </summary>
        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
            }
            writer = null;
        }
    }


}
