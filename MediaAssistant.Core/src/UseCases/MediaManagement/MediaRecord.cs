/*
 * Row model for a media list: it holds a medium's identity and flags and derives display and sort
 * values from them. The full constructor sets the values once. Vendor and IsUnregisteredOnPrinter
 * can still be changed afterward. Only IsMediaChecked raises PropertyChanged, so bindings to other
 * properties do not refresh when those change. Each *SortStatus property maps true to 0 and false
 * to 1, so an ascending sort puts the true rows first.
 */
using System;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public class MediaRecord : System.ComponentModel.INotifyPropertyChanged
    {
        public uint ID { get; protected set; }
        public int Group { get; protected set; }
        public string MediaName { get; protected set; }
        public string Vendor { get; set; }
        public RecordStatusType RecordStatus { get; protected set; }
        public MediaType MediaType { get; protected set; }

        [Obsolete]
        public bool IsSupportPSUnit { get; protected set; }

        public bool CanEdit { get; protected set; }

        public int EditSortStatus
        {
            get
            {
                return CanEdit ? 0 : 1;
            }
        }

        public bool CanRemove { get; protected set; }

        public int RemoveSortStatus
        {
            get
            {
                return CanRemove ? 0 : 1;
            }
        }

        public bool HasEmxInformation { get; protected set; }

        public int EmxInformationSortStatus
        {
            get
            {
                return HasEmxInformation ? 0 : 1;
            }
        }

        public string EmxPath { get; protected set; }
        public string EmxFileName { get; protected set; }
        /// <summary>
        /// Combines location and EMX type into codes 0 to 13: on PC and printer gives 0 to 4, on PC
        /// only gives 5 to 8, and not on PC gives 9 to 13. Example: on PC only with EMX gives 5;
        /// not on PC with EMYv2 gives 12.
        /// </summary>
        public int MediaStatus
        {
            get
            {
                if (IsOnPC && IsOnPrinter)
                {
                    if (EMXType == EMXType.NONE)
                        return 0;
                    else if (EMXType == EMXType.EMX)
                        return 1;
                    else if (EMXType == EMXType.EMY)
                        return 2;
                    else if (EMXType == EMXType.EMYv2)
                        return 3;
                    else
                        return 4;
                }
                else if (IsOnPC && !IsOnPrinter)
                {
                    // NONE never reaches this branch, because IsOnPrinter is always true for NONE.
                    if (EMXType == EMXType.EMX)
                        return 5;
                    else if (EMXType == EMXType.EMY)
                        return 6;
                    else if (EMXType == EMXType.EMYv2)
                        return 7;
                    else
                        return 8;
                }
                else
                {
                    if (EMXType == EMXType.NONE)
                        return 9;
                    else if (EMXType == EMXType.EMX)
                        return 10;
                    else if (EMXType == EMXType.EMY)
                        return 11;
                    else if (EMXType == EMXType.EMYv2)
                        return 12;
                    else
                        return 13;
                }
            }
        }

        public string MediaCategoryName { get; protected set; }
        public EMXType EMXType { get; protected set; }
        /// <summary>
        /// Reset to false by the full constructor; setting it true only affects types other than
        /// NONE.
        /// </summary>
        public bool IsUnregisteredOnPrinter { get; set; }

        /// <summary>
        /// メディアカテゴリの表示順ソート値
        /// </summary>
        public int MediaCategorySortingValue { get; protected set; }

        public bool IsOnPC
        {
            get
            {
                // Only the Applied status counts as present on the PC.
                return RecordStatus == RecordStatusType.Applied ? true : false;
            }
        }

        public int OnPCSortStatus
        {
            get
            {
                return IsOnPC ? 0 : 1;
            }
        }

        public bool IsOnPrinter
        {
            get
            {
                // Example: an EMY record marked unregistered is off the printer, while a NONE
                // record counts as on the printer even when marked.
                if (EMXType != EMXType.NONE && IsUnregisteredOnPrinter)
                    return false;
                else
                    return true;
            }
        }

        public int OnPrinterSortStatus
        {
            get
            {
                return IsOnPrinter ? 0 : 1;
            }
        }

        /// <summary>
        /// Exportable only when present on the PC and not EMY; EMX and EMYv2 records on the PC can
        /// be exported.
        /// </summary>
        public bool CanExport
        {
            get
            {
                if (!IsOnPC)
                    return false;
                if (EMXType == EMXType.EMY)
                    return false;
                return true;
            }
        }

        private bool isMediaChecked = false;
        public bool IsMediaChecked
        {
            get { return isMediaChecked; }
            set
            {
                // The equality check stops repeated notifications when the same value is set
                // again.
                if (isMediaChecked != value)
                {
                    isMediaChecked = value;
                    OnPropertyChanged("IsMediaChecked");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when there are no subscribers.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Leaves every property at its type default.
        /// </summary>
        public MediaRecord()
        {
        }

        public MediaRecord(uint id,
                            int group,
                            string mediaName,
                            string vendor,
                            RecordStatusType recordStatus,
                            MediaType type,
                            bool isSupportPSUnit,
                            bool canEdit,
                            bool canRemove,
                            bool hasEmxInfo,
                            string emxPath,
                            string emxFileName,
                            string mediaCategoryName,
                            EMXType emxType,
                            int mediaCategorySortingValue)
        {
            ID = id;
            Group = group;
            MediaName = mediaName;
            Vendor = vendor;
            RecordStatus = recordStatus;
            MediaType = type;
            // The obsolete flag is still stored so that existing readers get a value.
            IsSupportPSUnit = isSupportPSUnit;
            CanEdit = canEdit;
            CanRemove = canRemove;
            HasEmxInformation = hasEmxInfo;
            EmxPath = emxPath;
            EmxFileName = emxFileName;
            MediaCategoryName = mediaCategoryName;
            EMXType = emxType;
            this.IsUnregisteredOnPrinter = false;
            MediaCategorySortingValue = mediaCategorySortingValue;
        }
    }
}
