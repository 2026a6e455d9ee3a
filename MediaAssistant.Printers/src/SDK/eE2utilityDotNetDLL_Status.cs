using System;
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// The fields must keep this order and these sizes. Only the first error_count entries of error
    /// and the first warning_count entries of warning are meaningful.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct STATUS_INFO_1
    {
        /// <summary> ステータスコード
        /// </summary>
        public Int32 status_code;

        /// <summary> エラー配列(Max =32)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Int32[] error;

        /// <summary> エラー数
        /// </summary>
        public Int32 error_count;

        /// <summary> 警告配列(Max =32)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Int32[] warning;

        /// <summary> 警告数
        /// </summary>
        public Int32 warning_count;

        /// <summary> プリンタシリーズ
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32 * 2)]
        public String series;

        /// <summary> シリアルNo
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16 * 2)]
        public String serial;

        /// <summary> Firmware バージョン
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24 * 2)]
        public String firm_version;

        /// <summary> 仕向先
        /// </summary>
        public Int32 region;
    }

    /// <summary>
    /// Ten packed Int32 fields, 40 bytes in all; adding or reordering a field changes how the
    /// native buffer is read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct OPTION_INFO_1
    {
        /// <summary> CDRセンサー
        /// </summary>
        public Int32 cdr_sensor;
        /// <summary> 自動両面印刷装置
        /// </summary>
        public Int32 auto_two_sided_print;
        /// <summary> ボード給排紙装置
        /// </summary>
        public Int32 board_tray;
        /// <summary> 多重用紙検知センサー
        /// </summary>
        public Int32 detect_PW;
        /// <summary> CMカッター
        /// </summary>
        public Int32 cm_unit;
        /// <summary> ロールユニット
        /// </summary>
        public Int32 winder;
        /// <summary> HDDオプション
        /// </summary>
        public Int32 HDD_option;
        /// <summary>
        /// These last three fields have no comments here, but they remain part of the fixed layout.
        /// </summary>
        public Int32 head_mode;
        public Int32 ciss;
        public Int32 PS_option;
    }

    /// <summary>
    /// The option query uses 100 rather than 2, so the two values are not consecutive.
    /// </summary>
    public enum EP_StatusType
    {
        /// <summary> ステータス情報
        /// </summary>
        EP_StatusType_1 = 1,
        /// <summary> オプション情報
        /// </summary>
        EP_OptionType_1 = 100,
    }
}
