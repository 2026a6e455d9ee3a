using System.Threading.Tasks;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    /// <summary>
    /// Define methods for interacting with the user
    /// </summary>
    public interface IMediaManagementDialogService
    {
        /// <summary>
        /// Start the media management message
        /// </summary>
        Task<MediaEditResult> ShowEditDialogAsync(IEmxPrinter printer, uint emxId);

        /// <summary>
        /// Restore message
        /// </summary>
        bool ConfirmRestoreMedia();

        /// <summary>
        /// Clone message
        /// </summary>
        bool ConfirmCopyMedia();

        /// <summary>
        /// Delete message
        /// </summary>
        bool ConfirmRemoveMedia();

        /// <summary>
        /// PC removal message
        /// </summary>
        bool ConfirmRemovePCMedia();
        /// <summary>
        /// Asks the user to confirm an import; true means go ahead.
        /// </summary>
        bool ConfirmImport();
    }
}
