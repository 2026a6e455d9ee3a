using System;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// メッセージボックスを表示するサービスのインターフェイス
	/// </summary>
	public interface IShowMessageService {
		/// <summary>
		/// メッセージボックスを表示する
		/// </summary>
		/// <param name="message">表示する内容</param>
		/// <param name="caption">表示するタイトル</param>
		Boolean? Show(String message, String caption);
	}
}
