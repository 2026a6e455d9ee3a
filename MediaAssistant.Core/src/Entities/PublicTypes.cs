using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Core.Entities {
	/// <summary>
	/// 成功と値を問わない結果を保持するクラス
	/// </summary>
	/// <typeparam name="TError"><see cref="MediaAssistant.Core.Entities.EmxPrinterError"/> 列挙体</typeparam>
	public class Result<TError> {
		/// <summary>
		/// 結果
		/// </summary>
		public TError Error { get; private set; }

		/// <summary>
		/// <see cref="MediaAssistant.Core.Entities.EmxPrinterError"/> 列挙体のインスタンスで初期化します。
		/// </summary>
		/// <param name="result">結果</param>
		public Result(TError result) {
			// Error holds any TError, including the success value, so a Result does not by itself
			// mean failure.
			this.Error = result;
		}
	}

	/// <summary>
	/// 成功と値で構成される結果を保持するクラス
	/// </summary>
	/// <typeparam name="TError"><see cref="MediaAssistant.Core.Entities.EmxPrinterError"/> 列挙体</typeparam>
	/// <typeparam name="TValue">値の型</typeparam>
	public class Result<TError, TValue> {
		/// <summary>
		/// 結果
		/// </summary>
		public TError Error { get; private set; }

		/// <summary>
		/// 値
		/// </summary>
		public TValue Value { get; private set; }

		/// <summary>
		/// 結果と値を初期化します。
		/// </summary>
		/// <param name="result">成功と値を問わない結果</param>
		/// <param name="value">値</param>
		public Result(TError result, TValue value) {
			// Both members are set only here; the private setters keep the pair fixed once built.
			this.Error = result;
			this.Value = value;
		}

		/// <summary>
		/// <see cref="MediaAssistant.Core.Entities.EmxPrinterError"/> 列挙体のインスタンスから
		/// <see cref="MediaAssistant.Core.Entities.Result{TError, TValue}"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="source">値を含まない結果</param>
		public static implicit operator Result<TError, TValue>(Result<TError> source) {
			// A value-less result converts with default(TValue), so a returned NoError result
			// would carry null for reference types and zero for numeric types.
			return new Result<TError, TValue>(source.Error, default(TValue));
		}
	}

	/// <summary>
	/// <see cref="MediaAssistant.Core.Entities.Result"/> クラスのインスタンスを生成します。
	/// </summary>
	public static class Result {
		/// <summary>
		/// 結果を保持する <see cref="MediaAssistant.Core.Entities.Result{TError}"/> クラスを初期化します。
		/// </summary>
		/// <typeparam name="TError">エラーコードを示す列挙体</typeparam>
		/// <param name="result">エラーコードを示す列挙体</param>
		/// <returns>
		/// <see cref="MediaAssistant.Core.Entities.Result{TError}"/> クラスのインスタンス
		/// </returns>
		public static Result<TError> New<TError>(TError result) {
			// This lets the compiler infer TError from the argument, so callers need not write the
			// type.
			return new Result<TError>(result);
		}

		/// <summary>
		/// 結果と値を保持する <see cref="MediaAssistant.Core.Entities.Result{TError, TValue}"/> クラスを初期化します。
		/// </summary>
		/// <typeparam name="TError">エラーコードを示す列挙体</typeparam>
		/// <typeparam name="TValue">値</typeparam>
		/// <param name="result">エラーコードを示す列挙体</param>
		/// <param name="value">値</param>
		/// <returns>
		/// <see cref="MediaAssistant.Core.Entities.Result{TError, TValue}"/> クラスのインスタンス
		/// </returns>
		public static Result<TError, TValue> New<TError, TValue>(TError result, TValue value) {
			// Both type arguments are inferred from the arguments; pass a typed null when the
			// value is null so TValue can be inferred.
			return new Result<TError, TValue>(result, value);
		}
	}

	/// <summary>
	/// EMXファイルの種別
	/// </summary>
	public enum EmxType {
		/// <summary>
		/// EMXファイルタイプ
		/// </summary>
		Emx,

		/// <summary>
		/// EMYファイルタイプ
		/// </summary>
		Emy,

		/// <summary>
		/// EPMLファイルタイプ
		/// </summary>
		Epml
	}

	/// <summary>
	/// 現在のカルチャに基づくロケール情報を提供します。
	/// </summary>
	public static class Settings {
		/// <summary>
		/// 言語コードを取得します。
		/// </summary>
		public static string LangName {
			get {
				// This reads CurrentCulture, which can differ from CurrentUICulture; use
				// UILangName for the display language.
				var culture = System.Globalization.CultureInfo.CurrentCulture;
				var name = culture.TwoLetterISOLanguageName;
				// Chinese keeps its full culture name so the script or region survives, e.g.
				// "zh-TW" rather than "zh"; every other language gives two letters, e.g. "ja".
				if(name.Equals("zh")) {
					name = culture.Name;
				}
				return name;
			}
		}

		/// <summary>
		/// UI の言語コードを取得します。
		/// </summary>
		public static string UILangName {
			get {
				// Same rule as LangName, applied to the UI culture.
				var culture = System.Globalization.CultureInfo.CurrentUICulture;
				var name = culture.TwoLetterISOLanguageName;
				if(name.Equals("zh")) {
					name = culture.Name;
				}
				return name;
			}
		}


		/// <summary>
		/// 地域コードを取得します。
		/// </summary>
		public static string Region =>
			System.Globalization.CultureInfo.CurrentCulture.ToString().Split('-').LastOrDefault();


		/// <summary>
		/// メディア更新間隔
		/// </summary>
		public static readonly int SetMediaInterval = 2000;
	}
}
