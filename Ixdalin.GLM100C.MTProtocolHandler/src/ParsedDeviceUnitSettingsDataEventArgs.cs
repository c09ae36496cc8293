/*
 * Carries a parsed unit-settings packet to handlers of a data event; the value passed to the
 * constructor is the value the read-only Data property returns.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Creates an object to contain DataReceived event parameters for the
    /// DataReceived event. The event is sent when packets packets are been received.
    /// </summary>
    [Serializable]
    public class ParsedDeviceUnitSettingsDataEventArgs : EventArgs
    {
        #region Private Data Members

        // Defines the member to hold data from the port.
        private DeviceUnitSettingsPacket m_Data;
        #endregion

        #region Constructor

        /// <summary>
        /// Construct event argument with data received from serial port.
        /// </summary>
        /// <param name="data">
        /// Representing the data from serial port.
        /// </param>
        public ParsedDeviceUnitSettingsDataEventArgs(DeviceUnitSettingsPacket data)
        {
            // Stored without a check or transformation. Only the constructor writes this field, so
            // Data keeps returning the same value for the object's lifetime, null included if that
            // was passed.
            m_Data = data;
        }
        #endregion

        #region Property

        /// <summary>
        /// Get the data parsed from serial port.
        /// </summary>
        public DeviceUnitSettingsPacket Data
        {
            get
            {
                return m_Data;
            }
        }
        #endregion
    }
}
