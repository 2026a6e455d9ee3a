using System;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// クエリに用いるプリンタ型番を示す列挙型
	/// </summary>
	public enum ModelType {
		/// <summary>
		/// 40インチ型
		/// </summary>
		S40,

		/// <summary>
		/// 60インチ型
		/// </summary>
		S60,

		/// <summary>
		/// 80インチ型
		/// </summary>
		S80
	}

	/// <summary>
	/// <see cref="MediaAssistant.Core.Entities.ModelType"/>
	/// 列挙型を拡張するメソッド群
	/// </summary>
	public static class ModelTypeExtensions {
		/// <summary>
		/// 型番をアプリケーション内での表示名に変換します。
		/// </summary>
		/// <param name="model">型番</param>
		/// <returns>型番に対する表示名</returns>
		public static String ToDisplayName(this ModelType model) {
			// An undefined cast value such as (ModelType)5 yields null, so callers must handle
			// null.
			switch(model) {
				case ModelType.S40: return "SC-S40600";
				case ModelType.S60: return "SC-S60600";
				case ModelType.S80: return "SC-S80600";
				default: return null;
			}
		}

		/// <summary>
		/// 型番をJSON API 等でのクエリ文字列に変換します。
		/// </summary>
		/// <param name="model">型番</param>
		/// <returns>型番に対するクエリ文字列</returns>
		public static String ToQueryString(this ModelType model) {
			// These strings are query parameters for the content server; the display names above
			// are for display only. Unknown values give null.
			switch(model) {
				case ModelType.S40: return "scs406xx";
				case ModelType.S60: return "scs606xx";
				case ModelType.S80: return "scs806xx";
				default: return null;
			}
		}
	}
}
