/*
 * The event arguments that CommunicationBridge and BTCommunicationBridge hand to the user interface:
 * each carries the parsed packet (or value) it is built with.
 */
using System;
using System.Collections.ObjectModel;
using Ixdalin.GLM100C.MTProtocolHandler;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <summary>
    /// Carries the measurements of a measurement list response.
    /// </summary>
    [Serializable]
    public class MeasurementListDataEventArgs : EventArgs
    {
        public MeasurementListDataEventArgs(ReadOnlyCollection<SyncContainerPacket> data)
        {
            MeasurementListData = data;
        }

        public ReadOnlyCollection<SyncContainerPacket> MeasurementListData { get; private set; }
    }

    /// <summary>
    /// Carries the device info string.
    /// </summary>
    [Serializable]
    public class DeviceInfoStringEventArgs : EventArgs
    {
        public DeviceInfoStringEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    /// <summary>
    /// Carries the serial information of the device.
    /// </summary>
    [Serializable]
    public class SerialInformationDataEventArgs : EventArgs
    {
        public SerialInformationDataEventArgs(SerialInfoPacket data)
        {
            SerialInfoData = data;
        }

        public SerialInfoPacket SerialInfoData { get; private set; }
    }

    /// <summary>
    /// Carries the MTProtocol version of the device.
    /// </summary>
    [Serializable]
    public class MTProtocolVersionDataEventArgs : EventArgs
    {
        public MTProtocolVersionDataEventArgs(MTProtocolPacket data)
        {
            Data = data;
        }

        public MTProtocolPacket Data { get; private set; }
    }

    /// <summary>
    /// Carries the unit settings of the device.
    /// </summary>
    [Serializable]
    public class DeviceUnitSettingsDataEventArgs : EventArgs
    {
        public DeviceUnitSettingsDataEventArgs(DeviceUnitSettingsPacket data)
        {
            Data = data;
        }

        public DeviceUnitSettingsPacket Data { get; private set; }
    }

    /// <summary>
    /// Carries the progress of a download in percent.
    /// </summary>
    [Serializable]
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int progressPercent)
        {
            ProgressPercent = progressPercent;
        }

        public int ProgressPercent { get; private set; }
    }

    /// <summary>
    /// An exception when the device is not connected.
    /// </summary>
    [Serializable]
    public class DeviceNotConnectedException : Exception
    {
        public DeviceNotConnectedException(String message)
            : base(message)
        {
        }
    }
}
