namespace MediaAssistant.Printers.SDK
{
    /// <summary> 登録メディア種別列挙型
    /// </summary>
    public enum EP_MediaType
    {
        /// P75S用標準メディア
        StandardMediaP75 = 10001,
        /// P75S用標準メディア
        StandardMediaP75_All = 10002,
        /// P900用標準メディア
        StandardMediaP900 = 10003,
        /// P900用標準メディア
        StandardMediaP900_All = 10004,
        /// P85用標準メディア
        StandardMediaP85 = 10005,
        /// P85用標準メディア
        StandardMediaP85_All = 10006,
        /// P110用標準メディア
        StandardMediaP110 = 10007,
        /// P110用標準メディア
        StandardMediaP110_All = 10008,
        /// P53用標準メディア
        StandardMediaP53 = 10009,
        /// P53用標準メディア
        StandardMediaP53_All = 10010,
        /// P205用標準メディア
        StandardMediaP205 = 10011,
        /// P205用標準メディア
        StandardMediaP205_All = 10012,

        /// P75S制御情報メディア
        UserMediaP75 = 101,
        /// P75S制御情報メディア
        UserMediaP75_All = 102,
        /// P900制御情報メディア
        UserMediaP900 = 103,
        /// P900制御情報メディア
        UserMediaP900_All = 104,
        /// P85制御情報メディア
        UserMediaP85 = 105,
        /// P85用制御情報メディア
        UserMediaP85_All = 106,
        /// P110制御情報メディア
        UserMediaP110 = 107,
        /// P110用制御情報メディア
        UserMediaP110_All = 108,
        /// P53制御情報メディア
        UserMediaP53 = 109,
        /// P53用制御情報メディア
        UserMediaP53_All = 110,
        /// P205制御情報メディア
        UserMediaP205 = 111,
        /// P205用制御情報メディア
        UserMediaP205_All = 112
    };

    /// <summary> メディアサマリー情報項目列挙型
    /// </summary>
    public enum EP_MediaSummaryType
    {
        /// 標準メディアのID
        StandardMediaID = 1,
        /// ユーザーメディアのID
        UserMediaID = 2,
        /// <summary>
        /// Values at 1000 and above are the "_All" variants of the values below them.
        /// </summary>
        Registered = 3,
        /// <summary> 更新回数
        /// </summary>
        UpdateCount = 4,
        /// 標準メディアのID
        StandardMediaID_All = 1001,
        /// ユーザーメディアのID
        UserMediaID_All = 1002,
        /// 全てのメディアID
        MediaID_All = 1003,
    }
}
