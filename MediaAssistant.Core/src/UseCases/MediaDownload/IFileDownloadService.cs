using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaDownload {
	/// <summary>
	/// ファイルのダウンロードを実施するサービスのインターフェイス
	/// </summary>
	public interface IFileDownloadService {
		/// <summary>
		/// URLを渡して、ファイルのダウンロードを実施する。エラーが出た場合は空のストリームが返る。
		/// </summary>
		/// <param name="uri">ダウンロードするURL</param>
		/// <param name="name">ダウンロードファイルの名前</param>
		/// <param name="path">ダウンロードする場所のパス</param>
		/// <returns>ファイルが存在しているストリーム</returns>
		Task<Stream> DownloadAsync(String uri, String name, String path);

		/// <summary>
		/// URLを渡して、ファイルのダウンロードを実施する。エラーが出た場合は空のストリームが返る。
		/// </summary>
		/// <param name="uri">ダウンロードするURL</param>
		/// <param name="name">ダウンロードファイルの名前</param>
		/// <param name="path">ダウンロードする場所のパス</param>
		/// <param name="token">CancellationToken</param>
		/// <returns>ファイルが存在しているストリーム</returns>
		Task<Stream> DownloadAsync(String uri, String name, String path, CancellationToken token);
	}
}
