using System;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// 結果の取得情報を示すクラス
	/// </summary>
	public class QueryResult {
		/// <summary>
		/// 結果のID
		/// </summary>
		public Int32 ID { get; set; }

		/// <summary>
		/// 国コード
		/// </summary>
		public String Country { get; set; }

		/// <summary>
		/// 地域コード
		/// </summary>
		public String Locale { get; set; }

		/// <summary>
		/// "emxInfoMediaRegion"で返された値
		/// </summary>
		public String Region { get; set; }

		/// <summary>
		/// "printerParamters"の値
		/// </summary>
		public String Printer { get; set; }

		/// <summary>
		/// メディアのタイトル
		/// </summary>
		public String Title { get; set; }

		/// <summary>
		/// メディアカテゴリー
		/// </summary>
		public Int32 Category { get; set; }

		/// <summary>
		/// メディアのサブカテゴリー
		/// </summary>
		public Int32 SubCategory { get; set; }

		/// <summary>
		/// メディアの製造者
		/// </summary>
		public Nullable<Int32> MediaMfr { get; set; }

		/// <summary>
		/// メディアの種類
		/// </summary>
		public Nullable<Int32> MediaType { get; set; }

		/// <summary>
		/// メディアのサブカテゴリー
		/// </summary>
		public Nullable<Int32> MediaGroup { get; set; }

		/// <summary>
		/// EMXの更新日時
		/// </summary>
		public DateTime EmxUpdated { get; set; }

		/// <summary>
		/// EMXのID
		/// </summary>
		public Nullable<UInt32> EmxId { get; set; }

		/// <summary>
		/// EMXの情報詳細
		/// </summary>
		public String EmxInfoDetail { get; set; }

		/// <summary>
		/// OSの情報
		/// </summary>
		public Nullable<Int32> OS { get; set; }

		/// <summary>
		/// ダウンロードURL
		/// </summary>
		public String Url { get; set; }

		/// <summary>
		/// ファイル名
		/// </summary>
		public String FileName { get; set; }

		/// <summary>
		/// 作成日時
		/// </summary>
		public DateTime Created { get; set; }

		/// <summary>
		/// 更新日時
		/// </summary>
		public DateTime Updated { get; set; }

		/// <summary>
		/// EMXのバージョン
		/// </summary>
		public Nullable<Int32> Version { get; set; }

		/// <summary>
		/// リビジョン
		/// </summary>
		public Int32 Revision { get; set; }
	}
}
