using System;
using System.IO;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// ファイルパスからFileStreamを取得するサービスのインターフェイス
	/// </summary>
	/// <remarks>FileStreamはIDisposableなので使い終わったらusingなどから破棄すること</remarks>
	public interface IOpenFileService {
		/// <summary>
		/// 単一のファイルを開く時に使用できます。
		/// </summary>
		String SelectFile();

		/// <summary>
		/// 複数のファイルを開きたい時に使用できます。
		/// </summary>
		String[] SelectFiles();

		/// <summary>
		/// パスを開いてストリームを返す
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>パスにあるファイルのストリーム</returns>
		Stream Read(String path);
	}
}
