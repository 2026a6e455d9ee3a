/*
 * Mutable holder of a media ID with a path and file name.
 */
namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public class MediaManagementInfo
    {
        public uint ID { get; set; }

        public string Path { get; set; }

        public string FileName { get; set; }
    }
}
