/*
 * Holds one printer's fixed device, serial, status and option data, plus two editable media lists,
 * standard and user, matched by MediaID. Handle tracks open state, with -1 meaning closed. Handle
 * and the derived properties are excluded from JSON, so saved data carries no open handles. The
 * query methods treat uint.MaxValue as a request for every entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Entities {
  public class DummyPrinter {
    [JsonIgnore]
    public int Handle { get; set; } = -1;

    public DEVICE_INFO_1 DeviceInfo { get; }
    public SERIAL_LIST SerialList { get; }
    public STATUS_INFO_1 StatusInfo { get; }
    public OPTION_INFO_1 OptionInfo { get; }

    [JsonIgnore]
    public string QueueName => Encoding.UTF8.Decode(DeviceInfo.name);

    [JsonIgnore]
    public bool IsOpened => (Handle != -1);

    public List<CPBCommon> StandardMedia { get; set; } = new List<CPBCommon>();

    public List<CPBCommon> UserMedia { get; set; } = new List<CPBCommon>();

    public DummyPrinter(DEVICE_INFO_1 deviceInfo, SERIAL_LIST serial_list, STATUS_INFO_1 statusInfo, OPTION_INFO_1 optionInfo, List<CPBCommon> standardMedia) {
      this.DeviceInfo = deviceInfo;
      this.SerialList = serial_list;
      this.StatusInfo = statusInfo;
      this.OptionInfo = optionInfo;
      this.StandardMedia = standardMedia;
    }

    /// <summary>
    /// Replaces the first user entry whose MediaID equals emxId in place, keeping its position, or
    /// else appends mechaParam; it always returns true.
    /// </summary>
    public bool SetMedia(uint emxId, CPBCommon mechaParam) {
      if (this.UserMedia.Any(o => o.MediaID == emxId)) {
        var index = this.UserMedia.FindIndex(o => o.MediaID == emxId);
        this.UserMedia[index] = mechaParam;
      }
      else {
        this.UserMedia.Add(mechaParam);
      }

      return true;
    }

    public bool RemoveMedia(uint emxId) {
      try {
        var media = this.UserMedia.Find(o => o.MediaID == emxId);
        this.UserMedia.Remove(media);

        return true;
      }
      catch { return false; }
    }

    /// <summary>
    /// bank is 1-based: bank 1 removes UserMedia[0], and -1 clears the whole list; an out-of-range
    /// bank throws inside the try and returns false.
    /// </summary>
    public bool RemoveMediaByBank(int bank) {
      try {
        if (bank == -1) {
          this.UserMedia.Clear();
        }
        else {
          this.UserMedia.RemoveAt(bank - 1);
        }

        return true;
      }
      catch { return false; }
    }

    /// <summary>
    /// With a specific ID the result is a one-element array whose element is null when no entry
    /// matches; uint.MaxValue returns a copy of the whole list.
    /// </summary>
    public CPBCommon[] GetStandardMedia(uint emxId) {
      if (emxId != uint.MaxValue) {
        var argStandardMedia = this.StandardMedia.Find(o => o.MediaID == emxId);
        return new CPBCommon[] { argStandardMedia };
      }
      else {
        return this.StandardMedia.ToArray();
      }
    }

    public CPBCommon[] GetUserMedia(uint emxId) {
      if (emxId != uint.MaxValue) {
        var argUserMedia = this.UserMedia.Find(o => o.MediaID == emxId);
        return new CPBCommon[] { argUserMedia };
      }
      else {
        return this.UserMedia.ToArray();
      }
    }

    public uint[] GetStandardMediaSummary() { return this.StandardMedia.Select(o => o.MediaID).ToArray(); }

    public uint[] GetUserMediaSummary() { return this.UserMedia.Select(o => o.MediaID).ToArray(); }

    public STATUS_INFO_1 GetStatus() { return this.StatusInfo; }

    public OPTION_INFO_1 GetStatusOption() { return this.OptionInfo; }
  }
}
