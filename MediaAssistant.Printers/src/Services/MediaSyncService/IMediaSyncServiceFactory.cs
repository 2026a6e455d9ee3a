/*
 * Builds a sync service bound to the caller's named print queue.
 */
using MediaAssistant.Core.Services;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public interface IMediaSyncServiceFactory
    {
        IMediaSyncService Create(string queueName);
    }
}
