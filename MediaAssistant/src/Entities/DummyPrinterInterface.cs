/*
 * Implements the printer interface in memory over a list of DummyPrinter objects supplied by
 * Import and read back by Export. Import must run before any other call, since every method reads
 * _printerList. Most calls find a printer by the handle issued by EP_OpenPrinter and delegate to
 * the matching DummyPrinter method. They return EP_ERROR_EXCUTE when no printer has that handle,
 * or EP_ERROR_UNKNOWN when the printer reports failure. Device and serial lists cover every
 * printer, open or not.
 */
using System.Collections.Generic;
using System.Linq;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Entities {
  public class DummyPrinterInterface : IPrinterInterface {
    /// <summary>
    /// Next handle to issue; starts at 1 and only increases, so handles are not reused within one
    /// instance and never equal the closed marker -1.
    /// </summary>
    private int _handleCounter = 1;

    private IList<DummyPrinter> _printerList;

    public DummyPrinterInterface() { }

    public IList<DummyPrinter> Export() { return _printerList; }

    /// <summary>
    /// Keeps the caller's list reference, so Export returns that same list with any media edits and
    /// open handles applied.
    /// </summary>
    public void Import(IList<DummyPrinter> printerList) { _printerList = printerList; }

    public EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media) {
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      if (!printer.SetMedia(in_sourceID, in_media))
        return EP_Error.EP_ERROR_UNKNOWN;

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media) {
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      if (!printer.SetMedia(in_sourceID, in_media))
        return EP_Error.EP_ERROR_UNKNOWN;

      return EP_Error.EP_ERROR_NONE;
    }

    /// <summary>
    /// Finds the printer by queue name rather than by handle, so this works on a printer that has
    /// not been opened.
    /// </summary>
    public EP_Error EP_EditMediaInfoToDriverOnly(string in_printerName, int in_dummyBankNo, uint in_sourceID, CPBCommon in_media) {
      var printer = _printerList.FirstOrDefault(o => o.QueueName == in_printerName);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      if (!printer.SetMedia(in_sourceID, in_media))
        return EP_Error.EP_ERROR_UNKNOWN;

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_RemoveMediaInfoID(int in_handle, uint in_id) {
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      if (!printer.RemoveMedia(in_id))
        return EP_Error.EP_ERROR_UNKNOWN;

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_RemoveMediaInfoBank(int in_handle, int in_bank) {
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      if (!printer.RemoveMediaByBank(in_bank))
        return EP_Error.EP_ERROR_UNKNOWN;

      return EP_Error.EP_ERROR_NONE;
    }

    /// <summary>
    /// Both media families route to the DummyPrinter getters, which build CPBCommon[] arrays. The
    /// as-cast yields that array only when T is CPBCommon; for any other T, out_medias becomes
    /// null. Any other media type leaves the empty array, and every call with a known handle
    /// returns EP_ERROR_NONE.
    /// </summary>
    public EP_Error EP_GetMediaInfoID<T>(int in_handle, uint emxId, EP_MediaType type, out T[] out_medias) where T : CPBCommon, new() {
      out_medias = new T[0];
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      switch (type) {
        case EP_MediaType.MEDIA_USER_MEDIA:
        case EP_MediaType.MEDIA_USER_FPL:
        case EP_MediaType.MEDIA_USER_CDM:
        case EP_MediaType.MEDIA_USER_CDM_OPTION:
          out_medias = printer.GetUserMedia(emxId) as T[];
          break;
        case EP_MediaType.MEDIA_STANDARD_MEDIA:
        case EP_MediaType.MEDIA_STANDARD_FPL:
        case EP_MediaType.MEDIA_STANDARD_CDM:
        case EP_MediaType.MEDIA_STANDARD_CDM_OPTION:
          out_medias = printer.GetStandardMedia(emxId) as T[];
          break;
      }

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_GetStandardMediaSummary(int in_handle, out uint[] io_mediaIdList) {
      io_mediaIdList = null;
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      io_mediaIdList = printer.GetStandardMediaSummary();

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_GetUserMediaSummary(int in_handle, out uint[] io_mediaIdList) {
      io_mediaIdList = null;
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      io_mediaIdList = printer.GetUserMediaSummary();

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_GetStatus(int in_handle, out STATUS_INFO_1[] out_status) {
      out_status = null;
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      out_status = new STATUS_INFO_1[] { printer.GetStatus() };

      return EP_Error.EP_ERROR_NONE;
    }

    /// <summary>
    /// This overload of EP_GetStatus is chosen by the out parameter's element type; it returns the
    /// option data wrapped in a one-element array.
    /// </summary>
    public EP_Error EP_GetStatus(int in_handle, out OPTION_INFO_1[] out_option) {
      out_option = null;
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return EP_Error.EP_ERROR_EXCUTE;
      out_option = new OPTION_INFO_1[] { printer.GetStatusOption() };

      return EP_Error.EP_ERROR_NONE;
    }

    /// <summary>
    /// Returns -1 for an unknown queue name or for a printer that is already open. Example: with
    /// the counter at 1, opening A yields 1 and opening B yields 2; closing A and reopening it
    /// yields 3.
    /// </summary>
    public int EP_OpenPrinter(string in_printerName) {
      var printer = _printerList.FirstOrDefault(o => o.QueueName == in_printerName);
      if (printer == null)
        return -1;
      if (printer.IsOpened)
        return -1;
      printer.Handle = _handleCounter;
      _handleCounter++;

      return printer.Handle;
    }

    /// <summary>
    /// A closed printer has Handle -1, so passing -1 can match one; the IsOpened check then returns
    /// -1 instead of closing it. Success resets the handle and returns 0.
    /// </summary>
    public int EP_ClosePrinter(int in_handle) {
      var printer = _printerList.FirstOrDefault(o => o.Handle == in_handle);
      if (printer == null)
        return -1;
      if (!printer.IsOpened)
        return -1;
      printer.Handle = -1;

      return 0;
    }

    public EP_Error EP_GetDeviceList(out DEVICE_INFO_1[] out_devices) {
      out_devices = _printerList.Select(o => o.DeviceInfo).ToArray();

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_GetDeviceListToDriverOnly(out DEVICE_INFO_1[] out_devices) {
      out_devices = _printerList.Select(o => o.DeviceInfo).ToArray();

      return EP_Error.EP_ERROR_NONE;
    }

    public EP_Error EP_GetSerialNoList(out SERIAL_LIST[] out_serial_list) {
      out_serial_list = _printerList.Select(o => o.SerialList).ToArray();

      return EP_Error.EP_ERROR_NONE;
    }

    /// <summary>
    /// The remaining methods report fixed results: there is no cache to clear, media info always
    /// counts as registered, and media never count as changed.
    /// </summary>
    public EP_Error EP_ClearMediaInfoCache(int in_handle, uint in_emxID) { return EP_Error.EP_ERROR_NONE; }

    public bool EP_IsMechaParamInfoRegistered(int in_handle) { return true; }

    public bool EP_IsMediaChanged(int in_handle, out string out_changed_dt) {
      out_changed_dt = string.Empty;
      return false;
    }

    public EP_Error EP_UpdateMediaChangedInfo(int in_handle, string in_changed_dt) {
      return EP_Error.EP_ERROR_NONE;
    }
  }
}
