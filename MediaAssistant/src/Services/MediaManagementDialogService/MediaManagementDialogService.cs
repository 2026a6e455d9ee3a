/*
 * Hosts the media edit dialog and the confirmation boxes used by media management. The edit flow
 * builds a view model for the printer and media id and shows it in the dialog inherited from the
 * generic dialog service. It then reduces the user's changes to a result: a profile change comes
 * first, a mechanical-parameter-only change second, and no change or cancel gives null. Three
 * message box services differ only in buttons and icon: OK for errors, OK/Cancel for restore, copy
 * and remove, and Yes/No for the import question.
 */
using System.Threading.Tasks;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers;
using MediaAssistant.Core.Entities;
using MediaAssistant.Services.ShowDialogService;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.ShowMessageBoxService;
using MediaAssistant.Services.OpenFileService;
using MediaAssistant.Core.Services;
using System.Collections.Generic;
using MediaAssistant.Views;
using System.Windows;

namespace MediaAssistant.Services.MediaManagementDialogService
{
    class MediaManagementDialogService : ShowDialogService<MediaEditDialog>, IMediaManagementDialogService
    {
        ShowMessageBoxService.ShowMessageBoxService _messageService;
        ShowMessageBoxService.ShowMessageBoxService _confirmService;
        ShowMessageBoxService.ShowMessageBoxService _selectService;

        public MediaManagementDialogService(Window owner)
        {
            Owner = owner;
            _messageService = new ShowMessageBoxService.ShowMessageBoxService(owner);
            _confirmService = new ShowMessageBoxService.ShowMessageBoxService(owner, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
            _selectService = new ShowMessageBoxService.ShowMessageBoxService(owner, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
        }

        // EMYタブで扱うメディアとそれ以外のタブで扱うメディアで編集可能なパラメータの違いがあるため、プリンターごとにViewModel、Dialog分岐
        public async Task<MediaEditResult> ShowEditDialogAsync(IEmxPrinter printer, uint emxId)
        {
            // The ICC file picker is handed to the view model so the dialog can choose a profile
            // file. Its single filter entry accepts both .icc and .icm.
            var showIccDialog = new OpenFileService.OpenFileService()
            {
                Title = Resources.Str_Dialog_SelectIccProfile_Title,
                Filter = "ICC Profile(*.icc,*.icm)|*.icc;*.icm"
            };

            var createdViewModel = await EditMediaViewModelBase.CreateAsync(printer, emxId, showIccDialog);

            // A null view model is reported as a printer connection error. The method returns
            // null, the same value as a cancelled or unchanged edit, so callers cannot tell these
            // cases apart by the result.
            if (createdViewModel is null)
            {
                _messageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                return null;
            }

            // Owner was set in the constructor, so the dialog is modal over that window. Only an
            // explicit true result counts as OK.
            var isOk = ShowDialog(createdViewModel);

            if (isOk == true)
            {
                // Compared with Equals, so what counts as a change depends on how the parameter
                // type defines equality.
                var mechaChanged = !createdViewModel.MechaParam.Equals(createdViewModel.OriginalMechaParam);

                // A modified profile produces a result with both mechanical parameters and
                // profiles, even when the mechanical parameters are unchanged.
                if (createdViewModel.IsModifiedProfileInfo)
                {
                    return new MediaEditResult(createdViewModel.MechaParam, createdViewModel.ProfileInfo, createdViewModel.GetTargetProfileType());
                }
                else if (mechaChanged)
                {
                    // The cast selects the overload taking profile infos, with both profile
                    // arguments null.
                    return new MediaEditResult(createdViewModel.MechaParam, (IEnumerable<IccProfileInfo>)null, null); // メカパラのみでOK
                }
                else
                {
                    return null;
                }
            }
            // A false or null dialog result, meaning cancel or close, also returns null.
            return null;
        }

        public bool ConfirmRestoreMedia()
        {
            // Each confirm method below uses the OK/Cancel box: OK gives true, while Cancel or any
            // unmapped result gives false.
            var result = _confirmService.Show(Resources.Str_Message_MediaManagement_ConfirmRestoreMedia, Resources.Str_Common_App_Name);
            if (result == null) return false;
            return (bool)result;
        }

        public bool ConfirmCopyMedia()
        {
            var result = _confirmService.Show(Resources.Str_Message_MediaManagement_ConfirmCopyMedia, Resources.Str_Common_App_Name);
            if (result == null) return false;
            return (bool)result;
        }

        public bool ConfirmRemoveMedia()
        {
            var result = _confirmService.Show(Resources.Str_Message_MediaManagement_ConfirmRemoveMedia, Resources.Str_Common_App_Name);
            if (result == null) return false;
            return (bool)result;
        }

        public bool ConfirmRemovePCMedia()
        {
            var result = _confirmService.Show(Resources.Str_Message_MediaManagement_ConfirmRemovePCMedia, Resources.Str_Common_App_Name);
            if (result == null) return false;
            return (bool)result;
        }

        public bool ConfirmImport()
        {
            // Unlike the others, this confirmation uses the Yes/No box: Yes gives true, everything
            // else false.
            var result = _selectService.Show(Resources.Str_Message_MediaManagement_ErrorFaildDownloadConfirmImportMedia, Resources.Str_Common_App_Name);
            if (result == null) return false;
            return (bool)result;
        }
    }
}
