/*
 * The USB meter jobs that CommunicationBridge offers to the user interface.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <summary>
    /// The parse members below map JSON text onto the update data classes.
    /// </summary>
    public interface ICommunicationBridge
    {
        void CheckIfDevicePresent();

        void InitializeSerialPort();

        void StartCommunication();

        void CloseCommunication();

        void RequestDeviceUnitSettings();

        void RequestSerialNumber();

        void RequestMTProtocolVersion();

        void RequestMaxMeasurementIndex();

        void ClearMeasurementList(Int32 fromIndex, Int32 toIndex);

        void RequestDeviceInfoString();

        void CreateFirmwareRequests(byte[] data);

        void UploadFirmwareBlockdata();

        /// <summary>
        /// Takes the JSON of the update list, shaped as UpdateResult, and returns its entries as
        /// FileInformation.
        /// </summary>
        List<FileInformation> ParseUpdateResult(string json);

        /// <summary>
        /// Takes the JSON of a bundle manifest, whose parts name the bundle's firmware files.
        /// </summary>
        ManifestResult ParseManifestResult(string json);

        string DownloadBundleFile(string file);

        bool UnzipBundle(string filePath);
    }
}
