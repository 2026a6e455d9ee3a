using System;
using System.IO;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// 名前を付けてファイルを保存するサービスのインターフェイス
	/// </summary>
	public interface ISaveFileService {
		/// <summary>
		/// 保存先のパスを含むファイル名を取得する
		/// </summary>
		/// <returns>パスを含むファイル名</returns>
		String SelectFile(String initialFileName = null);

		/// <summary>
		/// フォルダーの選択ダイアログからパスを取得する
		/// </summary>
		/// <returns>フォルダーへのパス</returns>
		String SelectFolder(String initialFileName = null);

		/// <summary>
		/// パスにあるファイルに対して、処理済のストリームを書き込む
		/// </summary>
		/// <param name="path">書き込み先へのパス</param>
		/// <param name="stream">処理済のストリーム</param>
		void Write(string path, Stream stream);
	}
}
