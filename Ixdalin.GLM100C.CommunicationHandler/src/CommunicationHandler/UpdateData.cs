/*
 * The software update data read by CommunicationBridge: the update list (updatefiles.json), the
 * bundle manifest (manifest.json), the file information handed to the user interface, and the
 * helpers that parse the JSON and unpack a downloaded bundle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Web.Script.Serialization;

namespace Ixdalin.GLM100C.CommunicationHandler
{
    /// <summary>
    /// An update file offered to the user.
    /// </summary>
    public class FileInformation
    {
        public string DisplayName { get; set; }

        public string FileName { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// The update list: every update file the server offers.
    /// </summary>
    public class UpdateResult
    {
        public List<Files> files { get; set; }
    }

    /// <summary>
    /// One entry of the update list.
    /// </summary>
    public class Files
    {
        public string displayname { get; set; }

        public string filename { get; set; }

        public double createtime { get; set; }

        public string precondition { get; set; }

        public string postcondition { get; set; }

        public bool latest { get; set; }
    }

    /// <summary>
    /// The manifest of an update bundle.
    /// </summary>
    public class ManifestResult
    {
        public string displayname { get; set; }

        public double createtime { get; set; }

        public List<Parts> parts { get; set; }
    }

    /// <summary>
    /// One firmware part of an update bundle.
    /// </summary>
    public class Parts
    {
        public string file { get; set; }

        public string precondition { get; set; }

        public string postcondition { get; set; }

        public int waitTime { get; set; }

        public int timeoutInSec { get; set; }
    }

    /// <summary>
    /// Reads JSON text into the update data classes.
    /// </summary>
    public class JsonParser
    {
        public T ParseData<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }
    }

    /// <summary>
    /// Unpacks an update bundle into the folder that holds it.
    /// </summary>
    public static class UnzipManager
    {
        public static bool UnZip(string filePath)
        {
            ZipFile.ExtractToDirectory(filePath, Path.GetDirectoryName(Path.GetFullPath(filePath)), true);
            return true;
        }
    }
}
