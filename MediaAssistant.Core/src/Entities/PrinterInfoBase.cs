using System;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// プリンタの各シリーズのプリンタ情報を示す基底ロジックです。
	/// </summary>
	public abstract class PrinterInfoBase {
		/// <summary>
		/// シリーズを取得します。
		/// </summary>
		public abstract String Series { get; }

		/// <summary>
		/// キュー名を取得します。
		/// </summary>
		public String Name { get; private set; }

		/// <summary>
		/// オンラインかどうかを示す値を取得します。
		/// </summary>
		public Boolean IsOnline { get; private set; }


		/// <summary>
		/// 指定された名前のクラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="name">プリンタ名</param>
		/// <param name="isOnline">オンラインかどうか</param>
		public PrinterInfoBase(String name, Boolean isOnline) {
			// Both values are set only here; Series comes from the derived class.
			this.Name = name;
			this.IsOnline = isOnline;
		}
	}
}
