using System.Threading.Tasks;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using MediaAssistant.Core.UseCases.MediaManagement;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// EMXプリンタの各シリーズの基底ロジックです。
	/// </summary>
	public interface IEmxPrinter : IDisposable {
		/// <summary>
		/// プリンター名を書き出す
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// 印刷キュー名
		/// </summary>
		string QueueName { get; }

		/// <summary>
		/// EMXシリーズ名を取得します。
		/// </summary>
		string Series { get; }

		/// <summary>
		/// EMXで記述されたシリーズ名を取得します。
		/// </summary>
		string EmxSeries { get; }

		/// <summary>
		/// Emb用ライブラリの関数で用いるプリンタ名を取得します。
		/// </summary>
		string QueryParam { get; }

		/// <summary>
		/// シリアルナンバーを取得します。
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// プリンタのドライバーがバリューパックをサポートしているかどうか
		/// </summary>
		bool IsDriverSupported { get; }

		/// <summary>
		/// プリンタを識別し、接続し、プリンタ情報を取得記録します。
		/// プリンタの情報を更新された状態に保ちます。
		/// </summary>
		/// <returns></returns>
		Boolean OpenPrinter();

		/// <summary>
		/// プリンタを識別し、接続し、プリンタ情報を取得記録します。
		/// プリンタの情報を更新された状態に保ちます。
		/// </summary>
		/// <returns></returns>
		Task<Boolean> InitalizeAsync();

		/// <summary>
		/// プリンタとの通信を切断し、プリンタ情報をクリアします。
		/// </summary>
		/// <returns></returns>
		Boolean ClosePrinter();

		/// <summary>
		/// メディアの同期処理を実施する。
		/// このプリンターに対して <see cref="MediaAssistant.Core.Entities.EmxInfoMangager"/> の
		/// BankNoまたはPMIの指定状態を反映する。
		/// </summary>
		/// <returns>成功したら true。存在しない場合は false</returns>
		Task<Boolean> SyncMediaAsync(Boolean forceSync = false);

		/// <summary>
		/// EMXファイルからメディアの登録を実施する
		/// </summary>
		/// <param name="emxStream">EMXファイルのストリーム</param>
		/// <param name="printers">保持しているプリンタの一覧</param>
		/// <param name="limitImport">単一メディアのみ許可</param>
		/// <param name="forceUpdate">確認メッセージを省略</param>
		/// <param name="dummyBankNo">指定したメディアバンクの更新・登録のみを行なう場合に設定する</param>
		/// <returns>成功なら eNoError、失敗なら指定したエラー値</returns>
		Task<EmxPrinterError> RegisterEmxMediaAsync(
			Stream emxStream,
			ObservableCollection<IEmxPrinter> printers = null,
			Boolean limitImport = true,
			Boolean forceUpdate = true,
			Int32 dummyBankNo = 0
		);

		/// <summary>
		/// EMXファイルからメディアの登録を実施する
		/// </summary>
		/// <param name="emxStream">EMXファイルのストリーム</param>
		/// <param name="printers">保持しているプリンタの一覧</param>
		/// <param name="limitImport">単一メディアのみ許可</param>
		/// <param name="forceUpdate">確認メッセージを省略</param>
		/// <param name="dummyBankNo">指定したメディアバンクの更新・登録のみを行なう場合に設定する</param>
		/// <param name="isOverwrite">重複禁止メディアを上書きして裏面データを編集する</param>
		/// <returns>成功なら eNoError、失敗なら指定したエラー値</returns>
		Task<EmxPrinterError> ImportOnlyEmxMediaAsync(
			Stream emxStream,
			ObservableCollection<IEmxPrinter> printers = null,
			Boolean limitImport = true,
			Boolean forceUpdate = true,
			Int32 dummyBankNo = 0,
			Boolean isOverwrite = false
		);

		/// <summary>
		/// EMXファイルからメディアの登録を実施する
		/// </summary>
		/// <param name="emxStream">EMXファイルのストリーム</param>
		/// <param name="printers">保持しているプリンタの一覧</param>
		/// <param name="limitImport">単一メディアのみ許可</param>
		/// <param name="forceUpdate">確認メッセージを省略</param>
		/// <param name="dummyBankNo">指定したメディアバンクの更新・登録のみを行なう場合に設定する</param>
		/// <returns>成功なら eNoError、失敗なら指定したエラー値</returns>
		Task<EmxPrinterError> RegisterOnlyEmxMediaAsync(
			Stream emxStream,
			ObservableCollection<IEmxPrinter> printers = null,
			Boolean limitImport = true,
			Boolean forceUpdate = true,
			Int32 dummyBankNo = 0
		);

		/// <summary>
		/// EMXIDを解除しメディアの登録を削除する
		/// </summary>
		/// <param name="emxId">EMXID</param>
		/// <returns>成功なら eNoError、失敗なら指定したエラー値</returns>
		Task<EmxPrinterError> UnregisterEmxMediaAsync(UInt32 emxId);

		/// <summary>
		/// EMXファイルとしてメディアの削除を実施する
		/// </summary>
		/// <param name="emxSeries">EMXファイルのシリーズ表記</param>
		/// <param name="emxId">EMXファイルの EMXID。範囲は予約番号を含む</param>
		/// <returns>最終的なエラー値。</returns>
		Task<EmxPrinterError> DeleteEmxMediaAsync(
			String emxSeries,
			UInt32 emxId
		);

		/// <summary>
		/// 配布可能なICCプロファイルファイルであるかどうかを検査します。
		/// </summary>
		/// <param name="iccfilepath"></param>
		/// <returns></returns>
		Boolean CheckDistributableICC(String iccfilepath);

		/// <summary>
		/// 指定したEMXIDから、EMX単体、もしくはEMYで保存可能なICCプロファイルが存在するかどうかを返却します。
		/// </summary>
		/// <param name="emxId"></param>
		/// <returns></returns>
		Boolean CanDistributeIccProfile(UInt32 emxId);

		/// <summary>
		/// ICC プロファイルファイルの original type タグが、
		/// タイプ：mmod もしくは、
		/// タイプ：予期しないタイプ または firmware_type との不一致の場合
		/// </summary>
		/// <returns><see cref="MediaAssistant.Core.Entities.EmxPrinterError.EMYv2InvalidICCProfile"/></returns>
		Boolean CheckOriginalTypeTag(String filePath);

		/// <summary>
		/// EMXインフォマネージャが管理しているEMXをプリンタの全バンクから削除する
		/// </summary>
		/// <returns>成功なら eNoError、失敗なら指定したエラー値</returns>
		Task<EmxPrinterError> ClearAllEmxMediaAsync();

		/// <summary>
		/// キャリブレーション情報を複製する。
		/// </summary>
		/// <param name="emxId"><see cref="EmxInfo.ID"/></param>
		/// <returns>複製先の <see cref="EmxInfo.ID"/></returns>
		Task<Result<EmxPrinterError, UInt32?>> CloneEmxMediaAsync(UInt32 emxId);

		/// <summary>
		/// EmxIDからMechaParamInfoを取得する
		/// </summary>
		/// <param name="emxId">
		/// <see cref="EmxInfo.ID"/>
		/// </param>
		/// <returns>取得結果と MechaParamInfo オブジェクト</returns>
		Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoAsync(UInt32 emxId);

		/// <summary>
		/// EmxIDからMechaParamInfoを取得する
		/// </summary>
		/// <param name="emxId">
		/// <see cref="EmxInfo.ID"/>
		/// </param>
		/// <returns>取得結果と MechaParamInfo オブジェクト</returns>
		Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoWithoutCacheAsync(UInt32 emxId);

		/// <summary>
		/// EmxIDからEmxInfoを取得する
		/// </summary>
		/// <param name="emxId"><see cref="EmxInfo.ID"/></param>
		EmxInfo GetEmxInfo(UInt32 emxId);

		/// <summary>
		/// 指定した EMX 単体、もしくは EMY2 と IccProfile の組が、
		/// 登録済みのキャリブレーション情報と重複していないかどうかを確認する
		/// </summary>
		/// <returns>重複があれば true, 無ければ false</returns>
		Boolean IsDuplicateMedia(String filePath);

		/// <summary>
		/// EmxIDからデバイスプロファイルディレクトリのPMI毎に、
		/// プロファイルの情報を提供する列挙可能オブジェクトを取得する
		/// </summary>
		/// <param name="emxId">記録番号（ Logical EMXID ）</param>
		/// <returns><see cref="IccProfileInfo"/> クラスの列挙可能オブジェクト</returns>
		IEnumerable<IccProfileInfo> GetProfileInfo(UInt32 emxId);

		/// <summary>
		/// プリンターに置いてあるretainデータを取得します。
		/// </summary>
		/// <param name="emxId">この引数は読み飛ばされます。</param>
		Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoOnPrinterAsync(UInt32 emxId);

		/// <summary>
		/// EMXIDが紐づいているレコードを返す
		/// </summary>
		Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetMediaRecordsAsync();

		/// <summary>
		/// export 可能な EMXIDが紐づいているレコードを返す
		/// </summary>
		Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetExportableMediaRecordsAsync();

		/// <summary>
		/// 指定した EMXID に対して、メディア情報を設定する。
		/// </summary>
		/// <param name="emxId">EMXID</param>
		/// <param name="mechaParam"><see cref="MediaAssistant.Core.Entities.MechaParamInfoBase"/>
		/// クラスのインスタンス</param>
		/// <param name="profiles">
		/// キャリブレーションに対応したプロファイル一覧。
		/// 配置するPMIの番号は相違がないこと。
		/// </param>
		/// <param name="targetProfileType">
		/// 置き換え対象にするプロファイルの種別
		/// </param>
		/// <returns></returns>
		Task<Result<EmxPrinterError, UInt32?>> EditMediaAsync(
			UInt32 emxId,
			MechaParamInfoBase mechaParam,
			IEnumerable<IccProfileInfo> profiles,
			ProfileTypes? targetProfileType,
			Boolean isOnPrinterMedia
		);

		/// <summary>
		/// プリンタ本体から各種情報を取得する。
		/// </summary>
		Task<PrinterInfoBase> GetStatusAsync();

		/// <summary>
		/// EMXをファイルに書き出す。
		/// </summary>
		/// <param name="emxId">EMXID</param>
		/// <param name="vendor">ベンダー名</param>
		/// <param name="outPath">EMXの出力先</param>
		Task<EmxPrinterError> ExportAsync(UInt32 emxId, String vendor, String outPath);

		/// <summary>
		/// EMXをプリンタにインポートする
		/// </summary>
		Task<EmxPrinterError> ImportAsync(
			Stream emxStream,
			ObservableCollection<IEmxPrinter> printers,
			Boolean isForceImport
		);

		/// <summary>
		/// EMXをプリンタにインポートする
		/// </summary>
		Task<EmxPrinterError> ImportOnlyAsync(
			Stream emxStream,
			ObservableCollection<IEmxPrinter> printers,
			Boolean isForceImport,
			Boolean isOverwrite = false
		);

		/// <summary>
		/// EMXIDから種類を取得します
		/// </summary>
		MediaType GetMediaType(UInt32 emxId);

		/// <summary>
		/// EMXIDから種類を取得します
		/// </summary>
		MediaType GetMediaTypeForRecord(UInt32 emxId, Boolean isUserBank);

		/// <summary>
		/// EMXIDから装置での更新データの交換が可能なメディアであるかを取得します
		/// </summary>
		Boolean IsDownloadableMediaType(UInt32 emxId);

		/// <summary>
		/// ファイルパスから EMXID を返却します
		/// </summary>
		UInt32 GetEmxID(String filePath);

		/// <summary>
		/// ファイルパスから EmxSeries を返却します
		/// </summary>
		String GetEmxSeries(String filePath);

		/// <summary>
		/// ファイルパスから Base-Media を返却します
		/// </summary>
		UInt32 GetBaseID(String filepath);

		/// <summary>
		/// P110 であれば、フォース登録警告が必要かどうかを返却する
		/// </summary>
		Boolean ConformForceImport(List<String> mediaList);
	}
}
