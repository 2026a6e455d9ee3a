namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// <see cref="SearchRecord"/>の状態を示す列挙値
	/// </summary>
	public enum SearchRecordStatusType {
		/// <summary>
		/// 未登録を表示
		/// </summary>
		NotRegistered,

		/// <summary>
		/// 未取得を表示
		/// </summary>
		NotAcquired,

		/// <summary>
		/// 登録済みを表示
		/// </summary>
		Registered,

		/// <summary>
		/// 更新ありを表示
		/// </summary>
		UpdateAvailable,

		/// <summary>
		/// 準備完了を表示
		/// </summary>
		Ready
	}
}
