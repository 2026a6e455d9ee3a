using System;

using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public class MediaSyncServiceFactory : IMediaSyncServiceFactory
    {
        private static readonly ILogger logger = LoggerService.GetLogger();

        public IMediaSyncService Create(String queueName)
        {
            // Construction fails when the conversion tool cannot be found, and that failure is
            // logged once here.
            try
            {
                return new MediaSyncService(queueName);
            }
            catch (Exception)
            {
                logger.Error("EMXConv not found.", "MediaSyncService");
            }
            // Callers get null instead of an exception when no tool is available for the queue.
            return null;
        }
    }
}
