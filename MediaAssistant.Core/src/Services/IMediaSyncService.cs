using System;
using System.Threading.Tasks;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// プリンターにキャリブレーションデータをコピーさせるサービスインターフェイス
	/// </summary>
	public interface IMediaSyncService {
		/// <summary>
		/// メモリー内のプリンターとメディア情報を同期しあうメソッド
		/// </summary>
		/// <returns>同期が実施されたら true。対象がない場合は false</returns>
		Boolean SyncMedia();

		/// <summary>
		/// メモリー内のプリンターとメディア情報を同期しあうメソッド
		/// </summary>
		/// <returns>同期が実施されたら true。対象がない場合は false</returns>
		Task<Boolean> SyncMediaAsync();
	}
}
