using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// EMXファイルの MechaParam の情報
	/// </summary>
	/// <remarks>
	/// プリンターファームウェアに含まれているキャリブレーション情報を示します。
	/// </remarks>
	public abstract class MechaParamInfoBase : ICloneable, IEquatable<MechaParamInfoBase> {
		/// <summary>
		/// EMXバージョン
		/// </summary>
		public String Version { get; set; }

		/// <summary>
		/// 適用プリンタ名
		/// </summary>
		public String Model { get; set; }

		/// <summary>
		/// 調整設定番号
		/// </summary>
		public Int32 SettingNum { get; set; }

		/// <summary>
		/// シリアル番号
		/// </summary>
		public String SerialNumber { get; set; }

		/// <summary>
		/// 調整No
		/// </summary>
		public Int32 No { get; set; }

		/// <summary>
		/// メディア名
		/// </summary>
		public String MediaName { get; set; }

		/// <summary>
		/// メディアフルネーム
		/// </summary>
		public String MediaFullName { get; set; }

		/// <summary>
		/// 配布- 製造地域
		/// </summary>
		public String Region { get; set; }

		/// <summary>
		/// ベンダー
		/// </summary>
		public String Vendor { get; set; }

		/// <summary>
		/// ユニークID
		/// </summary>
		public UInt32 MediaID { get; set; }


		/// <summary>
		/// このインスタンスのコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのコピー</returns>
		public virtual Object Clone() {
			// The method is virtual so derived classes with reference-type members can copy more
			// deeply; here MemberwiseClone copies every field of the runtime type.
			var clone = (MechaParamInfoBase)this.MemberwiseClone();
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
			return this.Equals(obj as MechaParamInfoBase);
		}

		/// <summary>
		/// 特定の値オブジェクトが、この値オブジェクトに等しいかどうかを判断します。
		/// </summary>
		/// <param name="other">この値オブジェクトと比較する値オブジェクト</param>
		/// <returns>
		/// obj パラメーターがこの値オブジェクトに等しい場合は true。それ以外の場合は false。
		/// </returns>
		public virtual bool Equals(MechaParamInfoBase other) {
			// The GetType check keeps a base reference from equalling a different derived type
			// with the same shared fields. A derived class with its own fields must override this
			// method and GetHashCode.
			return
				other != null &&
				GetType() == other.GetType() &&
				this.Version == other.Version &&
				this.Model == other.Model &&
				this.SettingNum == other.SettingNum &&
				this.SerialNumber == other.SerialNumber &&
				this.No == other.No &&
				this.MediaName == other.MediaName &&
				this.MediaFullName == other.MediaFullName &&
				this.Region == other.Region &&
				this.Vendor == other.Vendor &&
				this.MediaID == other.MediaID;
		}

		/// <summary>
		/// 対象の値オブジェクトからハッシュ コードを返します。
		/// </summary>
		/// <returns>対象の値オブジェクトのハッシュ コード</returns>
		public override int GetHashCode() {
			// The hash covers only the base fields. That is consistent with Equals, because equal
			// objects always share these fields.
			var hashCode = 1267903787;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Version);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Model);
			hashCode = hashCode * -1521134295 + this.SettingNum.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.SerialNumber);
			hashCode = hashCode * -1521134295 + this.No.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.MediaName);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.MediaFullName);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Region);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Vendor);
			hashCode = hashCode * -1521134295 + this.MediaID.GetHashCode();
			return hashCode;
		}

		/// <summary>
		/// 値オブジェクト equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right の場合は true。それ以外の場合は false。</returns>
		public static bool operator ==(MechaParamInfoBase left, MechaParamInfoBase right) {
			// The operators take MechaParamInfoBase, so they call the virtual Equals and respect a
			// derived override.
			return EqualityComparer<MechaParamInfoBase>.Default.Equals(left, right);
		}

		/// <summary>
		/// 値オブジェクト non-equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right と異なる場合は true。それ以外の場合は false。</returns>
		public static bool operator !=(MechaParamInfoBase left, MechaParamInfoBase right) {
			return !(left == right);
		}
	}
}
