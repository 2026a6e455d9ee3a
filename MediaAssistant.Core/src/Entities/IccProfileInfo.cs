using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// Iccプロファイル情報を示す値オブジェクト
	/// </summary>
	public class IccProfileInfo : ICloneable, IEquatable<IccProfileInfo> {
		/// <summary>
		/// IccProfileの指定に使う PMI
		/// </summary>
		public UInt32 PMI { get; set; }

		/// <summary>
		/// プロファイルの種別
		/// </summary>
		public ProfileTypes Type { get; set; }

		/// <summary>
		/// プロファイルのファイルパス
		/// </summary>
		public String Path { get; set; }

		/// <summary>
		/// 印刷プロファイルの設定名
		/// </summary>
		public String ModeName { get; set; }


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="pmi">IccProfileの指定に使う PMI </param>
		/// <param name="type">プロファイルの種別</param>
		/// <param name="path">プロファイルのファイルパス</param>
		/// <param name="mode_name">印刷プロファイルの設定名</param>
		public IccProfileInfo(
			UInt32 pmi,
			ProfileTypes type,
			String path,
			String mode_name
		) {
			// Every property has a public setter, so the object can change after construction.
			this.PMI = pmi;
			this.Type = type;
			this.Path = path;
			this.ModeName = mode_name;
		}

		/// <summary>
		/// このインスタンスのコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのコピー</returns>
		public object Clone() {
			// The copy is shallow, which is enough here because all fields are strings, enums or
			// numbers.
			var clone = (IccProfileInfo)this.MemberwiseClone();
			return clone;
		}

		/// <summary>
		/// 特定のオブジェクトが、この値オブジェクトに等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">この値オブジェクトと比較するオブジェクト</param>
		/// <returns>
		/// obj パラメーターがこの値オブジェクトに等しい場合は true。それ以外の場合は false。
		/// </returns>
		public override bool Equals(object obj) {
			return this.Equals(obj as IccProfileInfo);
		}


		/// <summary>
		/// 特定の値オブジェクトが、この値オブジェクトに等しいかどうかを判断します。
		/// </summary>
		/// <param name="other">この値オブジェクトと比較する値オブジェクト</param>
		/// <returns>
		/// obj パラメーターがこの値オブジェクトに等しい場合は true。それ以外の場合は false。
		/// </returns>
		public bool Equals(IccProfileInfo other) {
			// Path and ModeName compare by exact string value, including case.
			return
				other != null &&
				this.PMI == other.PMI &&
				this.Type == other.Type &&
				this.Path == other.Path &&
				this.ModeName == other.ModeName;
		}

		/// <summary>
		/// 対象の値オブジェクトからハッシュ コードを返します。
		/// </summary>
		/// <returns>対象の値オブジェクトのハッシュ コード</returns>
		public override int GetHashCode() {
			// The hash uses mutable properties, so changing one while the object sits in a hash
			// set or dictionary key leaves it unreachable.
			var hashCode = -938401314;
			hashCode = hashCode * -1521134295 + this.PMI.GetHashCode();
			hashCode = hashCode * -1521134295 + this.Type.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Path);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ModeName);
			return hashCode;
		}

		/// <summary>
		/// 値オブジェクト equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right の場合は true。それ以外の場合は false。</returns>
		public static bool operator ==(IccProfileInfo left, IccProfileInfo right) {
			// This is a null-tolerant comparison through the default comparer, the same as in
			// EmxInfo.
			return EqualityComparer<IccProfileInfo>.Default.Equals(left, right);
		}

		/// <summary>
		/// 値オブジェクト non-equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right と異なる場合は true。それ以外の場合は false。</returns>
		public static bool operator !=(IccProfileInfo left, IccProfileInfo right) {
			return !(left == right);
		}
	}
}
