using MediaAssistant.Core;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.Entities
{
    /// <summary>
    /// Wrapper over the native utility library. Most calls return an EP_Error in which NoError is 0
    /// and failures are negative, even where the doc comments say TRUE or FALSE.
    /// </summary>
    public interface IPrinterInterface
    {
        #region 登録メディア操作
        /// <summary> メディア情報を更新登録(ID指定版)
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="in_sourceID"></param>
        /// <param name="in_media">メディア情報</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media);

        /// <summary> メディアIDを書き換え
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="in_sourceID"></param>
        /// <param name="in_media">メディア情報</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media);

        /// <summary> メディア情報を更新登録(ドライバオンリーモード版)
        /// </summary>
        /// <param name="in_printerName">起動したプリンタ名</param>
        /// <param name="in_dummyBankNo">ダミーのBank番号</param>
        /// <param name="in_sourceID"></param>
        /// <param name="in_media">メディア情報</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_EditMediaInfoToDriverOnly(string in_printerName, int in_dummyBankNo, uint in_sourceID, CPBCommon in_media);

        /// <summary> メディア情報を削除する(ID指定版)
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="in_id">メディアID</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_RemoveMediaInfoID(int in_handle, uint in_id);

        /// <summary> メディア情報を削除する(Bank指定版)
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="in_bank">Bank指定:（-1：全BankのRemovable IDメディアを削除）</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_RemoveMediaInfoBank(int in_handle, int in_bank);

        /// <summary> メディア情報を取得
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="emxId">EMX ID</param>
        /// <param name="type">取得(メディア情報)種別</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_GetMediaInfoID<T>(int in_handle, uint emxId, EP_MediaType type, out T[] out_medias) where T : CPBCommon, new();

        /// <summary> 登録された標準メディア一覧を取得
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="io_mediaIdList">取得するIDの配列</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_GetStandardMediaSummary(int in_handle, out uint[] io_mediaIdList);

        /// <summary> 登録されたリムーバブルメディア一覧を取得
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="io_mediaIdList">取得するIDの配列</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_GetUserMediaSummary(int in_handle, out uint[] io_mediaIdList);

        /// <summary> プリンターの状態を取得する
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="out_status">ステータス情報の配列</param>
        /// <returns></returns>
        EP_Error EP_GetStatus(int in_handle, out STATUS_INFO_1[] out_status);

        /// <summary>オプション情報を取得する
        /// </summary>
        /// <param name="in_handle">起動したハンドル</param>
        /// <param name="out_option">オプション情報の配列</param>
        /// <returns></returns>
        EP_Error EP_GetStatus(int in_handle, out OPTION_INFO_1[] out_option);
        #endregion

        #region プリンター接続管理
        /// <summary> プリンタードライバを起動してハンドルを返す
        /// </summary>
        /// <param name="in_printerName">起動するプリンター名</param>
        /// <returns>ハンドル</returns>
        int EP_OpenPrinter(string in_printerName);

        /// <summary> プリンタ接続ハンドルを閉じる。
        /// </summary>
        /// <param name="in_handle">プリンタハンドル</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        int EP_ClosePrinter(int in_handle);
        #endregion

        #region ドライバ・プリンター構成情報参照
        /// <summary> プリンタ接続配列とオンライン状態を取得する。
        /// </summary>
        /// <param name="out_devices">機種名と接続状態の配列</param>
        /// <returns>成功：TRUE，失敗：FALSE</returns>
        EP_Error EP_GetDeviceList(out DEVICE_INFO_1[] out_devices);

        /// <summary> プリンタ接続配列とオンライン状態を取得する(ドライバオンリーモード版)
        /// </summary>
        /// <param name="out_devices">機種名と接続状態の配列</param>
        /// <returns></returns>
        EP_Error EP_GetDeviceListToDriverOnly(out DEVICE_INFO_1[] out_devices);

        /// <summary> シリアルNo取得
        /// </summary>
        /// <param name="out_serial_list">名前、シリーズ、シリアルのstructの配列</param>
        /// <returns></returns>
        EP_Error EP_GetSerialNoList(out SERIAL_LIST[] out_serial_list);

        #endregion

        #region その他
        /// <summary>キャッシュメディアを削除する
        /// </summary>
        /// <param name="in_handle"></param>
        /// <param name="in_emxID"></param>
        /// <returns></returns>
        EP_Error EP_ClearMediaInfoCache(int in_handle, uint in_emxID);
        
        
        /// <summary> メカパラを登録しているかどうか
        /// </summary>
        /// <param name="in_handle"></param>
        /// <returns></returns>
        bool EP_IsMechaParamInfoRegistered(int in_handle);
        #endregion



        /// <summary>メディア更新・追加のタイムスタンプ情報を取得する
        /// </summary>
        /// <param name="in_handle"></param>
        /// <param name="out_changed_dt">更新・追加のタイムスタンプ文字列</param>
        /// <returns>成功:true,失敗:false</returns>
        bool EP_IsMediaChanged(int in_handle, out string out_changed_dt);

        /// <summary>変更したメディア情報のフラグをクリアにする
        /// </summary>
        /// <param name="in_handle"></param>
        /// <param name="in_changed_dt">変更フラグクリアにするタイムスタンプ文字列</param>
        /// <returns></returns>
        EP_Error EP_UpdateMediaChangedInfo(int in_handle, string in_changed_dt);
    }


}
