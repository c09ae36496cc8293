/*
 * Holds a file's display name, file name and creation time together as one record.
 */
using System;

namespace Ixdalin.GLM100C.UI
{
    public class FileDetails
    {
        public FileDetails(string displayName, string fileName, DateTime createTime)
        {
            DisplayName = displayName;
            FileName = fileName;
            CreateTime = createTime;
        }

        public string DisplayName { get; set; }

        public string FileName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
