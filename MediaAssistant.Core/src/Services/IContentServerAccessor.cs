using MediaAssistant.Core.Entities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// コンテントサーバーへアクセスする API を提供するサービスインターフェイス
	/// </summary>
	public interface IContentServerAccessor {
		/// <summary>
		/// コンテントサーバーへアクセスしてクエリキーを返す API
		/// </summary>
		/// <returns>クエリキー情報</returns>
		Task<QueryKeys> GetQueryKeyAPI(IEnumerable<String> printers);

		/// <summary>
		/// コンテントサーバーへアクセスして媒体情報のリストを返す API
		/// </summary>
		/// <param name="country">国コードのコード</param>
		/// <param name="region">地域コードのコード</param>
		/// <param name="lang">言語コード</param>
		/// <param name="venderID">ベンダーID</param>
		/// <param name="mediaTypeID">メディアタイプID</param>
		/// <param name="mediaGroupID">メディアグループID</param>
		/// <param name="emxID">EMXのID</param>
		/// <param name="printers">プリンタ名のコレクション</param>
		/// <param name="limit">取得件数</param>
		/// <param name="offset">開始地点</param>
		/// <returns></returns>
		Task<QueryResults> GetMediaListAPI(
			String country,
			String region,
			String lang,
			Int32? venderID,
			Int32? mediaTypeID,
			Int32? mediaGroupID,
			UInt32? emxID,
			IEnumerable<string> printers,
			Int32? limit,
			Int32? offset
		);

		/// <summary>
		/// コンテントサーバーへアクセスして媒体情報のリストを返す API
		/// </summary>
		/// <param name="country">国コードのコード</param>
		/// <param name="region">地域コードのコード</param>
		/// <param name="lang">言語コード</param>
		/// <param name="venderID">ベンダーID</param>
		/// <param name="mediaTypeID">メディアタイプID</param>
		/// <param name="mediaGroupID">メディアグループID</param>
		/// <param name="emxID">EMXのID</param>
		/// <param name="printer">プリンタ名</param>
		/// <param name="limit">取得件数</param>
		/// <param name="offset">開始地点</param>
		/// <returns></returns>
		Task<QueryResults> GetMediaInfoListAPI(
			String country,
			String region,
			String lang,
			Int32? venderID,
			Int32? mediaTypeID,
			Int32? mediaGroupID,
			UInt32? emxID,
			String printer,
			Int32? limit,
			Int32? offset
		);
	}
}
