namespace MediaAssistant.Core.UseCases.MediaSearch
{
	/// <summary>
	/// 地域のタイプ
	/// </summary>
	public enum RegionTypes
	{
		/// <summary>
		/// 全世界向け
		/// </summary>
		Global,
		/// <summary>
		/// その他の地域
		/// </summary>
		Local,
	}

	/// <summary>
	/// プリンター機種シリーズ
	/// </summary>
	public enum ModelType
	{
		/// <summary>
		/// SC-S40600
		/// </summary>
		S40,
		/// <summary>
		/// SC-S60600
		/// </summary>
		S60,
		/// <summary>
		/// SC-S80600
		/// </summary>
		S80
	}
}
