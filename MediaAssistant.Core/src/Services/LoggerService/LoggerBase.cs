/*
 * Base logger that sends every level-specific call into one private filter, which drops messages
 * below Threshold and passes the rest to the subclass's WriteCore. A subclass implements only
 * WriteCore and can call GetFormattedLog to build a tab-separated line. The object overloads
 * convert the message to text before filtering, so both overload families reach WriteCore the same
 * way.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Core.Services.LoggerService {
	/// <summary>
	/// ログ出力の基底クラス。Threshold 以上のレベルのログだけを WriteCore に渡します。
	/// </summary>
	public abstract class LoggerBase : ILogger {
		/// <summary>
		/// 出力する最低のログレベル
		/// </summary>
		public LogLevels Threshold { get; set; } = LogLevels.Info;

		/// <summary>
		/// ログの出力先へ書き込みます。
		/// </summary>
		protected abstract void WriteCore(LogLevels level, String message, String category, String path, int line);

		/// <summary>
		/// 1 行分のログ文字列を作ります。
		/// </summary>
		public String GetFormattedLog(LogLevels level, String message, String category, String path, int line) {
			return String.Format("{0:yyyy/MM/dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}({5})",
				DateTime.Now, level, category, message, Path.GetFileName(path ?? ""), line);
		}

		private void Write(LogLevels level, String message, String category, String path, int line) {
			// Only levels whose enum value is at least Threshold's value reach WriteCore, so the
			// filter depends on the numeric order of the LogLevels values.
			if (level >= Threshold)
				WriteCore(level, message, category, path, line);
		}

		// Trace is implemented explicitly so that System.Diagnostics.Trace stays reachable in derived classes.
		void ILogger.Trace(String message, String category, String path, int line) => Write(LogLevels.Trace, message, category, path, line);
		/// <summary>
		/// ToString turns the object into the message text; a null object passes a null message on
		/// to WriteCore.
		/// </summary>
		void ILogger.Trace(object message, String category, String path, int line) => Write(LogLevels.Trace, message?.ToString(), category, path, line);

		/// <summary>
		/// The compiler fills CallerFilePath and CallerLineNumber at each call site, so callers
		/// normally leave path and line out. Only the file name part of path appears in
		/// GetFormattedLog output.
		/// </summary>
		public void Debug(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Debug, message, category, path, line);
		public void Debug(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Debug, message?.ToString(), category, path, line);
		public void Info(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Info, message, category, path, line);
		public void Info(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Info, message?.ToString(), category, path, line);
		public void Warn(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Warn, message, category, path, line);
		public void Warn(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Warn, message?.ToString(), category, path, line);
		public void Error(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Error, message, category, path, line);
		public void Error(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Error, message?.ToString(), category, path, line);
		public void Fatal(String message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Fatal, message, category, path, line);
		public void Fatal(object message, String category = null, [CallerFilePath] String path = "", [CallerLineNumber] int line = 0) => Write(LogLevels.Fatal, message?.ToString(), category, path, line);
	}
}
