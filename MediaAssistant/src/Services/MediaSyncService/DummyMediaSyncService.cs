/*
 * Sync services that do no syncing. Each sync call writes a trace line naming the queue and
 * reports success, the async form after a 100 ms delay. The factory creates a new instance for
 * every queue name it receives.
 */
using System.Diagnostics;
using System.Threading.Tasks;

using MediaAssistant.Core.Services;
using MediaAssistant.Printers.Services.MediaSyncService;

namespace MediaAssistant.Services.MediaSyncService
{
    class DummyMediaSyncService : IMediaSyncService
    {
        /// <summary>
        /// Fixed at construction and only used in the trace text.
        /// </summary>
        public string QueueName { get; }

        public DummyMediaSyncService(string queueName)
        {
            QueueName = queueName;
        }

        public bool SyncMedia()
        {
            Trace.WriteLine($"[ConvertTool]{ QueueName }の設定を同期しました。");
            return true;
        }

        public async Task<bool> SyncMediaAsync()
        {
            // 少し遅延させる
            await Task.Delay(100);
            Trace.WriteLine($"[ConvertTool]{ QueueName }の設定を同期しました。");
            return true;
        }
    }

    class DummyMediaSyncServiceFactory : IMediaSyncServiceFactory
    {
        public IMediaSyncService Create(string queueName)
            => new DummyMediaSyncService(queueName);
    }
}
