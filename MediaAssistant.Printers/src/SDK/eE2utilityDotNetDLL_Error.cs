using System;

namespace MediaAssistant.Printers.SDK
{
    /// <summary> AP向けのエラー
    /// </summary>
    public enum EP_Error
    {
        /// <summary> 成功
        /// </summary>
        NoError = 0,

        /// <summary> メモリ領域の確保に失敗
        /// </summary>
        Memory = -1,

        /// <summary> 引数が不正
        /// </summary>
        Parameter = -2,

        /// <summary> eEMUの記録に失敗
        /// </summary>
        WriteFile = -3,

        /// <summary> eEMUの読込に失敗
        /// </summary>
        ReadFile = -4,

        /// <summary> 処理の順序が不正
        /// </summary>
        Sequence = -5,

        /// <summary> 未サポート機能
        /// </summary>
        NotSupported = -6,

        /// <summary> バッファサイズ
        /// </summary>
        BufferSize = -8,

        /// <summary> 同名データが存在
        /// </summary>
        Redundance = -9,

        /// <summary> 該当データが存在しない
        /// </summary>
        NotFound = -10,

        /// <summary> プリンタのメディア空き容量が不足
        /// </summary>
        InsufficientFreeSpaceOnPrinter = -12,

        /// <summary> 存在しない
        /// </summary>
        NotExist = -11,

        /// <summary> プリンタが見つからない
        /// </summary>
        PrinterNotExists = -13,

        /// <summary> プリンタの機種が違う
        /// </summary>
        PrinterNotSupported = -14,

        /// <summary> ICCファイルが、おかしい
        /// </summary>
        EMYv2InvalidICCProfile = -15,

        /// <summary> プリンタから応答なし
        /// </summary>
        PrinterReply = -101,

        /// <summary> プリンタがオフライン
        /// </summary>
        PrinterOffline = -102,

        /// <summary> プリンタがビジー
        /// </summary>
        PrinterBusy = -103,

        /// <summary> プリンタのモードが正しくない
        /// </summary>
        PrinterModeInvalid = -106,

        /// <summary> 不明なエラー
        /// </summary>
        Unknown = -9999,
    };

    /// <summary> EMX処理結果
    /// </summary>
    public enum EMXResult
    {
        /// <summary> 成功
        /// </summary>
        OK = 0,

        /// <summary> プリンタ不要（プリンタに送る必要がない）
        /// </summary>
        PrinterUnnecessary = 101,

        /// <summary> 引数不正
        /// </summary>
        BadArguments = -1,

        /// <summary> メモリ領域確保失敗
        /// </summary>
        BadMemory = -2,

        /// <summary> 制御情報範囲外
        /// </summary>
        OutOfRange = -3,

        /// <summary> ファイル不在
        /// </summary>
        NoFile = -4,

        /// <summary> ファイル既存
        /// </summary>
        FileAlreadyExists = -5,

        /// <summary> ファイル未オープン
        /// </summary>
        NotOpen = -6,

        /// <summary> 終了
        /// </summary>
        EOFErr = -7,

        /// <summary> パーミッション不許可
        /// </summary>
        PermissionDenied = -8,
        
        /// <summary> 制限時間超過(タイムアウト)
        /// </summary>
        Timeout = -9,

        /// <summary> 処理の順序が不正
        /// </summary>
        Sequence = -10,

        /// <summary> サーバー(プリンタドライバー)が処理中
        /// </summary>
        ServerBusy = -11,

        /// <summary> コマンド不正
        /// </summary>
        BadCommand = -12,

        /// <summary> データ不在
        /// </summary>
        NoData = -13,

        /// <summary> ファイル書込みエラー
        /// </summary>
        WriteFileErr = -14,

        /// <summary> フォーマット不正
        /// </summary>
        InvalidFormat = -15,

        /// <summary> シャットダウン
        /// </summary>
        Shutdown = -16,

        /// <summary> 未検出
        /// </summary>
        NotFound = -17,

        /// <summary> 通信エラー
        /// </summary>
        CommunicationErr = -18,

        /// <summary> 重複登録
        /// </summary>
        AlreadyRegistered = -19,

        /// <summary> EMYv2重複登録
        /// </summary>
        EMYv2AlreadyRegistered = -20,

        /// <summary> EMYv2未検出のベースIDメディア
        /// </summary>
        EMYv2NotFoundBaseIdMedia = -21,

        /// <summary> EMYv2不正ICCプロファイル
        /// </summary>
        EMYv2InvalidICCProfile = -22,

        /// <summary> EMXID未検出
        /// </summary>
        NotFoundEMXID = -23,

        /// <summary> プリンタに不正な返答あり
        /// </summary>
        PrinterReply = -101,

        /// <summary> プリンタオフライン
        /// </summary>
        PrinterOffline = -102,

        /// <summary> プリンタビジー
        /// </summary>
        PrinterBusy = -103,

        /// <summary> プリンタ機種未対応
        /// </summary>
        PrinterNotSupported = -104,

        /// <summary> プリンタ不在
        /// </summary>
        PrinterNotExists = -105,

        /// <summary> プリンタモード不正
        /// </summary>
        PrinterModeInvalid = -106,

        /// <summary> 未実装
        /// </summary>
        NotImplemented = -10000,

        /// <summary> 致命的
        /// </summary>
        Fatal = -100000,
    };
}
