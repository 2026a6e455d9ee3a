using System;
using System.Collections.Generic;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// EMXファイルの情報クラス (値オブジェクト)
	/// </summary>
	/// <remarks>
	/// プリンターにおける登録ページ(CPAGE)を示します。
	/// CPBTBL, EMXDIRTBL, EMYDIRTBL の各情報を含みます。
	/// </remarks>
	public class EmxInfo : ICloneable, IEquatable<EmxInfo> {
		/// <summary>
		/// Emx: "EMXのID", Emy: "EMXのID + 500000" ※専用ヘッダからのIDアドレス
		/// </summary>
		public uint ID { get; }

		/// <summary>
		/// プリンタシリーズ名 空文字は取得できず（P900, P900_032, P900_064相当の文字列）
		/// </summary>
		public string Series { get; }

		/// <summary>
		/// ファイル拡張子
		/// </summary>
		public string Ext { get; }

		/// <summary>
		/// 対象ファイル名 ファイルパスを渡した場合は、ファイル名のみ
		/// </summary>
		public string FileName { get; }

		/// <summary>
		/// ファイルパス
		/// </summary>
		public string FilePath { get; }

		/// <summary>
		/// EmxInfoディレクトリのタイムスタンプ
		/// </summary>
		public DateTime TimeStamp { get; }

		/// <summary>
		/// CREメディア登録日(MECHA_PARAM_INFO.PUBLISH_DATE)
		/// </summary>
		public string Publish { get; }

		/// <summary>
		/// 製造時のプリンタのシリアル番号
		/// </summary>
		public string Serial { get; }

		/// <summary>
		/// メディア製造元
		/// </summary>
		public string Manufacture { get; }

		/// <summary>
		/// メディア名
		/// </summary>
		public string MediaName { get; }

		/// <summary>
		/// EmxInfoマネージャクラスが管理しているアドレスの有無
		/// </summary>
		public bool HasInformation { get; }

		/// <summary>
		/// ベースメディアのキャリブレーション情報を記録するメディアID (0の場合は、ベースメディアを持たない)
		/// </summary>
		public uint BaseMedia { get; }

		/// <summary>
		/// 推奨テーブルID (1.DeviceLink用テーブル、2.キャリブレーション用テーブル)
		/// </summary>
		public uint RecommendPmi { get; }

		/// <summary>
		/// 登録日 日時情報
		/// </summary>
		public DateTime Registered { get; }

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="id">Emx: "EMXのID", Emy: "EMXのID + 500000" ※専用ヘッダからのIDアドレス</param>
		/// <param name="series">プリンタシリーズ名 空文字は取得できず（P900, P900_032, P900_064相当の文字列）</param>
		/// <param name="ext">ファイル拡張子</param>
		/// <param name="filename">対象ファイル名 ファイルパスを渡した場合は、ファイル名のみ</param>
		/// <param name="filepath">ファイルパス</param>
		/// <param name="timeStamp">EmxInfoディレクトリのタイムスタンプ</param>
		/// <param name="publish">CREメディア登録日(MECHA_PARAM_INFO.PUBLISH_DATE)</param>
		/// <param name="serial">製造時のプリンタのIDアドレス</param>
		/// <param name="manufacture">メディア製造元</param>
		/// <param name="mediaName">メディア名</param>
		/// <param name="hasInformation">EmxInfoマネージャクラスが管理しているアドレスの有無</param>
		/// <param name="baseMedia">ベースメディアのキャリブレーション情報を記録するメディアID (0の場合は、ベースメディアを持たない)</param>
		/// <param name="recommendPmi">推奨テーブルID (1.DeviceLink用テーブル、2.キャリブレーション用テーブル)</param>
		/// <param name="registered">日付</param>
		public EmxInfo(
			uint id,
			string series,
			string ext,
			string filename,
			string filepath,
			DateTime timeStamp,
			string publish,
			string serial,
			string manufacture,
			string mediaName,
			bool hasInformation,
			uint baseMedia,
			uint recommendPmi,
			DateTime registered
		) {
			this.ID = id;
			this.Series = series;
			this.Ext = ext;
			this.FileName = filename;
			this.FilePath = filepath;
			this.TimeStamp = timeStamp;
			this.Publish = publish;
			this.Serial = serial;
			this.Manufacture = manufacture;
			this.MediaName = mediaName;
			this.HasInformation = hasInformation;
			this.BaseMedia = baseMedia;
			this.RecommendPmi = recommendPmi;
			this.Registered = registered;
		}

		/// <summary>
		/// このインスタンスのコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのコピー</returns>
		public Object Clone() {
			// The copy is shallow, which is enough because every member is get-only and is either
			// a string or a value type.
			var clone = (EmxInfo)this.MemberwiseClone();
			return clone;
		}

		/// <summary>
		/// 特定のオブジェクトが、この値オブジェクトに等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">この値オブジェクトと比較するオブジェクト</param>
		/// <returns>
		/// obj パラメーターがこの値オブジェクトに等しい場合は true。それ以外の場合は false。
		/// </returns>
		public override bool Equals(Object obj) {
			// Any object that is not an EmxInfo, and null, goes to the typed overload as null and
			// compares unequal.
			return this.Equals(obj as EmxInfo);
		}


		/// <summary>
		/// 特定の値オブジェクトが、この値オブジェクトに等しいかどうかを判断します。
		/// </summary>
		/// <param name="other">この値オブジェクトと比較する値オブジェクト</param>
		/// <returns>
		/// obj パラメーターがこの値オブジェクトに等しい場合は true。それ以外の場合は false。
		/// </returns>
		public Boolean Equals(EmxInfo other) {
			// Every field takes part, so two records with the same ID but a different TimeStamp or
			// FilePath are not equal. Strings compare by ordinal value, and null equals only null.
			return
				other != null &&
				this.ID == other.ID &&
				this.Series == other.Series &&
				this.Ext == other.Ext &&
				this.FileName == other.FileName &&
				this.FilePath == other.FilePath &&
				this.TimeStamp == other.TimeStamp &&
				this.Publish == other.Publish &&
				this.Serial == other.Serial &&
				this.Manufacture == other.Manufacture &&
				this.MediaName == other.MediaName &&
				this.HasInformation == other.HasInformation &&
				this.BaseMedia == other.BaseMedia &&
				this.RecommendPmi == other.RecommendPmi &&
				this.Registered == other.Registered;
		}

		/// <summary>
		/// 対象の値オブジェクトからハッシュ コードを返します。
		/// </summary>
		/// <returns>対象の値オブジェクトのハッシュ コード</returns>
		public override int GetHashCode() {
			// Each field is mixed in by multiply-then-add, with unchecked int overflow wrapping.
			// The field list must match Equals, or equal objects will hash differently in
			// dictionaries and sets.
			var hashCode = -856177633;
			hashCode = hashCode * -1521134295 + this.ID.GetHashCode();
			// EqualityComparer returns 0 for a null string instead of throwing.
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.Series);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.Ext);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.FileName);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.FilePath);
			hashCode = hashCode * -1521134295 + this.TimeStamp.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.Publish);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.Serial);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.Manufacture);
			hashCode = hashCode * -1521134295 + EqualityComparer<String>.Default.GetHashCode(this.MediaName);
			hashCode = hashCode * -1521134295 + this.HasInformation.GetHashCode();
			hashCode = hashCode * -1521134295 + this.BaseMedia.GetHashCode();
			hashCode = hashCode * -1521134295 + this.RecommendPmi.GetHashCode();
			hashCode = hashCode * -1521134295 + this.Registered.GetHashCode();
			return hashCode;
		}

		/// <summary>
		/// 値オブジェクト equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right の場合は true。それ以外の場合は false。</returns>
		public static Boolean operator ==(EmxInfo left, EmxInfo right) {
			// The default comparer handles null on either side: null == null is true, and null
			// against an instance is false. It does not recurse into this operator.
			return EqualityComparer<EmxInfo>.Default.Equals(left, right);
		}

		/// <summary>
		/// 値オブジェクト non-equality operator。
		/// </summary>
		/// <param name="left">右のオペランド。</param>
		/// <param name="right">左のオペランド。</param>
		/// <returns>left が right と異なる場合は true。それ以外の場合は false。</returns>
		public static Boolean operator !=(EmxInfo left, EmxInfo right) {
			return !(left == right);
		}
	}
}
