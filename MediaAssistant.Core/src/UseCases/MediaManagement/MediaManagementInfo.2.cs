/*
 * Settable media record of a numeric ID, path and file name, defaulting to 0 and null.
 */
using System;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public class MediaManagementInfo
    {
        public UInt32 ID { set; get; } = 0;
        public string Path { set; get; } = null;
        public string FileName { set; get; } = null;
    }
}
