using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.UseCases.MediaSearch
{
    /// <summary>
    /// MediaInfoのクエリ結果を受け取る用のクラス
    /// </summary>
    /// <remarks>デフォルトコンストラクタはNewtonで使うので作っている</remarks>
    public class QueryResult
    {
	    /// <summary>
        /// ID
        /// </summary>
	    public int ID  { get; set; }

        /// <summary>
        /// 地域
        /// </summary>
	    public string Country { get; set; }

	    /// <summary>
        /// ロケール
        /// </summary>
	    public string Locale { get; set; }

	    /// <summary>
        /// 地域
        /// </summary>
	    public string Region { get; set; }

	    /// <summary>
        /// プリンタ
        /// </summary>
	    public string Printer { get; set; }

	    /// <summary>
        /// タイトル
        /// </summary>
	    public string Title { get; set; }

	    /// <summary>
        /// カテゴリ
        /// </summary>
	    public int Category { get; set; }

	    /// <summary>
        /// サブカテゴリ
        /// </summary>
	    public int SubCategory { get; set; }

	    /// <summary>
        /// ベンダ
        /// </summary>
	    public int? MediaMfr { get; set; }

	    /// <summary>
        /// 媒体タイプ
        /// </summary>
	    public int? MediaType { get; set; }

	    /// <summary>
        /// 媒体グループ
        /// </summary>
	    public int? MediaGroup { get; set; }

        /// <summary>
        /// 登録日時
        /// </summary>
        public DateTime EmxUpdated { get; set; }

        /// <summary>
        /// EMXほかのID
        /// </summary>
	    public uint? EmxId { get; set; }

        /// <summary>
        /// EMXほかの説明
        /// </summary>
	    public string EmxInfoDetail { get; set; }

	    /// <summary>
        /// OS
        /// </summary>
	    public int? OS { get; set; }

	    /// <summary>
        /// URL
        /// </summary>
	    public string Url { get; set; }

	    /// <summary>
        /// ファイル名
        /// </summary>
	    public string FileName { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// 更新日時
        /// </summary>
        public DateTime Updated { get; set; }

	    /// <summary>
        /// バージョン
        /// </summary>
	    public int? Version { get; set; }

	    /// <summary>
        /// リビジョン番号
        /// </summary>
	    public int Revision { get; set; }
    }

    /// <summary>
    /// MediaInfoのクエリ結果を受け取るクラス
    /// </summary>
    /// <remarks>デフォルトコンストラクタはNewtonで使うので作っている</remarks>
    public class QueryResults
    {
        /// <summary>
        /// 件数合計
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 配置場所
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// QueryResult単位 の結果リスト
        /// </summary>
        public List<QueryResult> Records { get; set; }
    }
}
