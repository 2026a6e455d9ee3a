/*
 * Carries one media download entry; the batch download skips entries whose status equals 1.
 */
namespace MediaAssistant.Core.UseCases.MediaDownload
{
    public class MediaDownloadInfo
    {
        public string url { get; set; }

        public string name { get; set; }

        public int status { get; set; }

        public bool isNetworkError { get; set; }
    }
}
