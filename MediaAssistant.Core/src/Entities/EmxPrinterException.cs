using System;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// EMXプリンタ処理で発生した、エラーコードに関連する例外のクラス
	/// </summary>
	public class EmxPrinterException : Exception {
		/// <summary>
		/// エラーコード
		/// </summary>
		public EmxPrinterError Error { get; set; }

		/// <summary>
		/// エラーコードに関するメッセージを用いて、
		/// <see cref="MediaAssistant.Core.Entities.EmxPrinterException"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="error">エラーコード</param>
		/// <param name="message">メッセージ</param>
		public EmxPrinterException(EmxPrinterError error, string message = null) : base(message) {
			// The message may be null; callers should branch on Error rather than on the message
			// text.
			this.Error = error;
		}
	}
}
