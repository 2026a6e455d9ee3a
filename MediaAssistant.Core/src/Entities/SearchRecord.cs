/*
 * Holds one media search result row for data binding: settable fields filled by the constructor,
 * derived sort keys for information and status, and a category name looked up by printer model.
 * Only IsMediaChecked raises PropertyChanged; the other properties change without notifying.
 */
using System;
using System.ComponentModel;

namespace MediaAssistant.Core.Entities {
	public class SearchRecord : INotifyPropertyChanged {

		private bool isMediaChecked;

		public String Vendor { get; set; }

		public String MediaName { get; set; }

		public String MediaType { get; set; }

		public Int32 MediaGroup { get; set; }

		public String Information { get; set; }

		public Boolean HasInformation => !String.IsNullOrEmpty(Information);

		/// <summary>
		/// This is a sort key: 0 when Information is non-empty and 1 when it is null or empty, so
		/// rows with information sort first in ascending order.
		/// </summary>
		public Int32 InformationSortStatus => HasInformation ? 0 : 1;

		public SearchRecordStatusType Status { get; set; }

		public DateTime UpdateDate { get; set; }

		public String Url { get; set; }

		public String FileName { get; set; }

		/// <summary>
		/// This is a sort key: UpdateAvailable gives 0, Registered or Ready gives 1, and
		/// NotRegistered or NotAcquired gives 2.
		/// </summary>
		public Int32 MediaStatus {
			get {
				if(this.Status == SearchRecordStatusType.UpdateAvailable) return 0;
				if(this.Status == SearchRecordStatusType.Registered || this.Status == SearchRecordStatusType.Ready) return 1;
				return 2;
			}
		}

		public UInt32? ID { get; set; }

		public String SelectedModel { get; set; }

		public String MediaCategoryName {
			get {
				String name = null;
				// The dictionary is chosen by exact model string, and an unknown model or a
				// MediaGroup missing from it leaves name null. For example, EmxPrinterP110 with
				// group 2 returns null because that table has no key 2.
				switch(this.SelectedModel) {
					case "EmxPrinterP75":
						MediaTypeLocalizationDictionary.MediaTypesP75.TryGetValue(this.MediaGroup, out name);
						break;
					case "EmxPrinterP900":
						MediaTypeLocalizationDictionary.MediaTypesP900.TryGetValue(this.MediaGroup, out name);
						break;
					case "EmxPrinterP85":
						MediaTypeLocalizationDictionary.MediaTypesP85.TryGetValue(this.MediaGroup, out name);
						break;
					case "EmxPrinterP110":
						MediaTypeLocalizationDictionary.MediaTypesP110.TryGetValue(this.MediaGroup, out name);
						break;
					case "EmxPrinterP53":
						MediaTypeLocalizationDictionary.MediaTypesP53.TryGetValue(this.MediaGroup, out name);
						break;
					case "EmxPrinterP205":
						MediaTypeLocalizationDictionary.MediaTypesP205.TryGetValue(this.MediaGroup, out name);
						break;
				}
				return name;
			}
		}

		public bool IsMediaChecked {
			get => isMediaChecked;
			set {
				// Assigning the current value again does nothing, so no redundant notification
				// fires.
				if(isMediaChecked != value) {
					isMediaChecked = value;
					OnPropertyChanged("IsMediaChecked");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(String propertyName) {
			// The null-conditional call skips raising the event when there are no subscribers.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public SearchRecord(
			String vendor,
			String mediaName,
			String mediaType,
			Int32 mediaGroup,
			String information,
			SearchRecordStatusType status,
			DateTime date,
			String url,
			String fileName,
			String selectedModel
		) {
			this.Vendor = vendor;
			this.MediaName = mediaName;
			this.MediaType = mediaType;
			this.MediaGroup = mediaGroup;
			this.Information = information;
			this.Status = status;
			this.UpdateDate = date;
			this.Url = url;
			this.FileName = fileName;
			this.SelectedModel = selectedModel;
		}
	}
}
