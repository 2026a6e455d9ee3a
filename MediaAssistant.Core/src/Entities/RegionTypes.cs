namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// 地域の種別を示す列挙型
	/// </summary>
	public enum RegionTypes {
		/// <summary>
		/// グローバル
		/// </summary>
		Global,

		/// <summary>
		/// ローカル
		/// </summary>
		Local
	}
}
