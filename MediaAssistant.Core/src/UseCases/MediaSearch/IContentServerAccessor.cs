using System.Collections.Generic;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaSearch
{
	/// <summary>
	/// MediaInfo通信を行うクラスのインターフェース
	/// </summary>
	public interface IContentServerAccessor
	{
		/// <summary>
		/// 絞り込み条件を取得
		/// </summary>
		/// <param name="printers">プリンタのコード配列</param>
		/// <returns>絞り込み条件</returns>
		Task<QueryKeys> GetQueryKeyAPI(IEnumerable<string> printers);

		/// <summary>
		/// 検索実行
		/// </summary>
		/// <param name="country">地域</param>
		/// <param name="region">リージョン</param>
		/// <param name="lang">言語</param>
		/// <param name="venderID">ベンダ</param>
		/// <param name="mediaTypeID">媒体タイプ</param>
		/// <param name="mediaGroupID">媒体グループ</param>
		/// <param name="emxID">制御コードID</param>
		/// <param name="printers">プリンタのコード配列</param>
		/// <param name="limit">最大取得件数</param>
		/// <param name="offset">開始位置</param>
		/// <returns>検索結果</returns>
		Task<QueryResults> GetMediaListAPI(string country, string region, string lang, int? venderID, int? mediaTypeID, int? mediaGroupID, uint? emxID, IEnumerable<string> printers, int? limit, int? offset);
	}
}
