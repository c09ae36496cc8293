/*
 * Carries one parsed upload-block packet to event handlers, stored by the constructor and exposed
 * unchanged through the getter-only Data property.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedUploadBlockDataEventArgs : EventArgs
    {
        #region  Private Data Members

        // Defines the member to hold data from the port.
        private UploadBlockPacket m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedUploadBlockDataEventArgs(UploadBlockPacket data)
        {
            // The argument is neither checked nor transformed, and this is the only assignment to
            // the field, so Data returns the same value for as long as the object lives.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public UploadBlockPacket Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
