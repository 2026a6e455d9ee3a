namespace MediaAssistant.Core.UseCases.MediaSearch
{
	/// <summary>
	/// 検索結果のステータス
	/// </summary>
	public enum SearchRecordStatusType
	{
		/// <summary>
		/// 未登録（キャリブレーションファイルは未登録）
		/// </summary>
		NotRegistered,

		/// <summary>
		/// 未入手（ローカルに保存されていない）
		/// </summary>
		NotAcquired,

		/// <summary>
		/// 登録済み
		/// </summary>
		Registered,

		/// <summary>
		/// 更新できます（新バージョンが見つかった）
		/// </summary>
		UpdateAvailable
	}
}
