using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// 結果のクエリキー情報を示すクラス
	/// </summary>
	public class QueryKeyEntity {
		/// <summary>
		/// ID
		/// </summary>
		public Int32 ID { get; set; }

		/// <summary>
		/// 名前
		/// </summary>
		public String Name { get; set; }
	}

	/// <summary>
	/// 取得したメディア情報のクエリキー情報を示すクラス
	/// </summary>
	public class QueryKeys {
		/// <summary>
		/// メディアの製造者情報
		/// </summary>
		public List<QueryKeyEntity> MediaVendors { get; set; }

		/// <summary>
		/// メディアの種類情報
		/// </summary>
		public List<QueryKeyEntity> MediaTypes { get; set; }

		/// <summary>
		/// メディアのカテゴリー情報
		/// </summary>
		public List<QueryKeyEntity> MediaGroup { get; set; }
	}
}
