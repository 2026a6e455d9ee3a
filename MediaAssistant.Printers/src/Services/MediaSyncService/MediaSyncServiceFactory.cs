/*
 * Builds a MediaSyncService for a queue, turning any constructor exception into a logged error and
 * a null result, so callers must treat null as sync being unavailable.
 */
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using System;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public class MediaSyncServiceFactory : IMediaSyncServiceFactory
    {
        private static readonly ILogger logger = LoggerService.GetLogger();

        public IMediaSyncService? Create(string queueName)
        {
            try
            {
                return new MediaSyncService(queueName);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to create media sync service for queue '{queueName}': {ex}", nameof(MediaSyncService));
            }
            return null;
        }
    }
}
