namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// EMXプリンタにおける処理で返される結果コード値を表示する列挙型
	/// </summary>
	public enum EmxPrinterError {
		/// <summary>
		/// エラーなし
		/// </summary>
		NoError,

		/// <summary>
		/// メディアが見つからない場合
		/// </summary>
		NotFound,	    /* メディアが見つからない */

		/// <summary>
		/// メディアバンクのメモリ容量が不足している場合
		/// </summary>
		InsufficientBank,	/* メディアバンクのメモリ容量不足 */

		/// <summary>
		/// プリンターとの通信に問題がある場合
		/// </summary>
		PrinterConnection,/* プリンターと通信できない */

		/// <summary>
		/// プリンターへのアクセスに問題がある場合
		/// </summary>
		PrinterAccess,	/* プリンターにアクセスできない */

		/// <summary>
		/// メディア情報のプリンターに対する反映に失敗している場合
		/// </summary>
		SetMedia,			/* メディアの更新に失敗 */

		/// <summary>
		/// プリンターからメディア情報の取得に失敗している場合
		/// </summary>
		GetMedia,			/* メディアの取得に失敗 */

		/// <summary>
		/// プリンター内でのメディア情報の作製に失敗している場合
		/// </summary>
		CreateMedia,		/* メディアの作成に失敗 */

		/// <summary>
		/// プリンター内でのメディア情報の編集に失敗している場合
		/// </summary>
		EditMedia,		/* メディアの編集に失敗 */

		/// <summary>
		/// コンピューターのディスクへのアクセスに失敗している場合
		/// </summary>
		DiskAccess,		/* ディスクにアクセスできない */

		/// <summary>
		/// サポートしていないメディア情報の場合
		/// </summary>
		NotSupportedMedia,    /* サポートしていないメディア情報 */

		/// <summary>
		/// ver.1.00 の EMX に対する EPML から処理を行った場合
		/// </summary>
		NotSupportedEpml,	/* Ver1.00のEMXに対するEPMLへの書込み */

		/// <summary>
		/// 共通領域に対する処理が失敗した場合
		/// </summary>
		GetCPBCommon,		/* プリンタの共通領域の取得に失敗 */

		/// <summary>
		/// EMYv2を透過処理するプロファイルでエラーが起きた場合
		/// </summary>
		EMYv2InvalidICCProfile,

		/// <summary>
		/// EMXのIDが存在しない場合
		/// </summary>
		NotFoundEMXID,

		/// <summary>
		/// 登録済みのメディアの場合
		/// </summary>
		AlreadyRegistered,

		/// <summary>
		/// 読み込み元のプリンタがオフラインの場合
		/// </summary>
		ImportSrcPrinterOffline,

		/// <summary>
		/// 未定義の状態の場合
		/// </summary>
		Unknown,

		/// <summary>
		/// 確認メディアが存在し登録済みメディアを上書きできないとき
		/// </summary>
		MediaUnmatch,

		/// <summary>
		/// ユーザによる処理中止を表す場合
		/// </summary>
		Abort
	}
}
