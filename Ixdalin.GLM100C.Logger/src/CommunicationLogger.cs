/*
 * Appends device requests, responses and free-text messages to a log file through one shared
 * instance. GetInstance opens that file in append mode on its first call and ignores the path on
 * later calls until Dispose closes the file; the next call then opens a new instance. Each
 * LogCommand entry is a header line with the direction, byte count and local time, then a line of
 * raw bytes, then a blank separator line.
 */
using System.IO;

namespace Ixdalin.GLM100C.Logger
{
    public class CommunicationLogger : System.IDisposable
    {
        static CommunicationLogger m_oCommLogger = null;
        StreamWriter writer;

        static string EndString = ",";
        static string SpaceString = " ";
        static string LengthString = "Length: ";
        static string DateTimeString = "Date/Time: ";

        public static CommunicationLogger GetInstance(string strPath)
        {
            try
            {
                if (m_oCommLogger == null)
                {
                    m_oCommLogger = new CommunicationLogger(strPath);
                }
            }
            catch (System.Exception ex)
            {
                m_oCommLogger = null;
                throw ex;
            }
            return m_oCommLogger;
        }

        private CommunicationLogger(string strPath)
        {
            writer = new StreamWriter(strPath, true);
        }

        public void LogCommand(CommunicationOperations operation, byte[] bytData)
        {
            // Null or empty data leaves the count at 0 and the data line empty.
            string strData = string.Empty;
            string strCnt = "0";

            if (bytData != null && bytData.Length > 0)
            {
                strCnt = bytData.Length.ToString();
                foreach (byte b in bytData)
                {
                    // Each byte is written in decimal followed by a space. For example, bytes 0x01
                    // and 0xFF sent as a Request give "Request, Length: 2 Date/Time: " plus the
                    // time, then the line "1 255".
                    strData = strData + b.ToString() + SpaceString;
                }
            }
            writer.WriteLine(operation.ToString() + EndString + SpaceString + LengthString + strCnt + SpaceString + DateTimeString + System.DateTime.Now.ToString());
            writer.WriteLine(strData);
            writer.WriteLine();
        }

        public void LogMessage(string message)
        {
            // Writes the message, a comma and the timestamp, then a blank line, so entries are
            // spaced like those from LogCommand.
            writer.WriteLine(message + EndString + SpaceString + System.DateTime.Now.ToString());
            writer.WriteLine();

        }
        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
            }
            writer = null;
            m_oCommLogger = null;
        }
    }
}

