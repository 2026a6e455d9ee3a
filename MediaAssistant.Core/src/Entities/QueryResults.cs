using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// 結果の取得情報を示すクラス
	/// </summary>
	public class QueryResults {
		/// <summary>
		/// 件数
		/// </summary>
		public Int32 Total { get; set; }

		/// <summary>
		/// 開始地点
		/// </summary>
		public Int32 Offset { get; set; }

		/// <summary>
		/// 取得件数
		/// </summary>
		public Int32 Count { get; set; }

		/// <summary>
		/// 取得した結果のレコード情報
		/// </summary>
		public List<QueryResult> Records { get; set; }

	}
}
