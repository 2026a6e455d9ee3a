using System;

namespace MediaAssistant.Core.Services {
	/// <summary>
	/// 対話ボックスを表示するサービスのインターフェイス
	/// </summary>
	public interface IShowDialogService {
		/// <summary>
		/// 対話ボックスを表示する
		/// </summary>
		/// <returns></returns>
		Boolean? ShowDialog(Object context);
	}
}
