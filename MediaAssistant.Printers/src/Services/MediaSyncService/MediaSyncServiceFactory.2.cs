/*
 * Creates a MediaSyncService for a queue. A constructor failure, such as a missing conversion
 * tool, becomes a logged error and a null result, so callers must check for null.
 */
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
            // A failed construction, such as a missing conversion tool, is logged once here.
            try
            {
                return new MediaSyncService(queueName);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to create media sync service for queue '{queueName}': {ex}", "MediaSyncService");
            }
            return null;
        }
    }
}
