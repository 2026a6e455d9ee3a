using System;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Core.Services.LoggerService {
	/// <summary>
	/// ログ出力サービスを追加します。
	/// </summary>
	public interface ILogger {
		/// <summary>
		/// ログをトレースレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Trace(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログをトレースレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Trace(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログをデバッグレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Debug(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログをデバッグレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Debug(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを情報レベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Info(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを情報レベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Info(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを警告レベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Warn(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを警告レベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Warn(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログをエラーレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Error(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログをエラーレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Error(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを致命的なレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージ</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Fatal(
			String message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);

		/// <summary>
		/// ログを致命的なレベルで出力します。
		/// </summary>
		/// <param name="message">文字列型のログメッセージに変換するオブジェクト</param>
		/// <param name="category">カテゴリ</param>
		/// <param name="path">CallerFilePathAttribute</param>
		/// <param name="line">CallerLineNumberAttribute</param>
		void Fatal(
			object message,
			String category = null,
			[CallerFilePath] String path = "",
			[CallerLineNumber] int line = 0
		);
	}
}
