/*
 * Gives the whole program one shared logger whose target can be set later. GetLogger always
 * returns the same forwarding object, and each of its calls reads the static target at the moment
 * it runs. Calls made before Initialize, or after Initialize is given null, are dropped silently.
 * Calling Initialize again redirects every logger already handed out.
 */
using System;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Core.Services.LoggerService {
	/// <summary>
	/// アプリ全体のロガーを提供します。
	/// GetLogger は static フィールドに保持されるため、Initialize の前に取得されたロガーも
	/// Initialize で設定されたロガーへ出力します(設定前は何も出力しません)。
	/// </summary>
	public static class LoggerService {
		/// <summary>
		/// Read again on each forwarded call, so replacing it through Initialize affects every call
		/// made after the swap.
		/// </summary>
		private static ILogger _logger;
		/// <summary>
		/// Created once with the class, so every caller of GetLogger shares this one instance.
		/// </summary>
		private static readonly ILogger _forwarder = new ForwardingLogger();

		/// <summary>
		/// 出力先のロガーを設定します。
		/// </summary>
		public static void Initialize(ILogger logger) {
			_logger = logger;
		}

		/// <summary>
		/// ロガーを取得します。
		/// </summary>
		public static ILogger GetLogger() {
			return _forwarder;
		}

		private sealed class ForwardingLogger : ILogger {
			/// <summary>
			/// The path and line received here are passed on explicitly, so the target logs where
			/// the call was made rather than this file. The call goes through the ILogger
			/// interface, so it also reaches LoggerBase's explicit Trace implementations.
			/// </summary>
			public void Trace(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Trace(message, category, path, line);
			public void Trace(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Trace(message, category, path, line);
			public void Debug(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Debug(message, category, path, line);
			public void Debug(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Debug(message, category, path, line);
			public void Info(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Info(message, category, path, line);
			public void Info(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Info(message, category, path, line);
			public void Warn(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Warn(message, category, path, line);
			public void Warn(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Warn(message, category, path, line);
			public void Error(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Error(message, category, path, line);
			public void Error(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Error(message, category, path, line);
			public void Fatal(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Fatal(message, category, path, line);
			public void Fatal(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => _logger?.Fatal(message, category, path, line);
		}
	}
}
