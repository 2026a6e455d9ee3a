/*
 * Declares a factory that creates an IMediaSyncService from a queue name.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public interface IMediaSyncServiceFactory
    {
        IMediaSyncService Create(string queueName);
    }
}
