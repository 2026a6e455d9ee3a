/*
 * Six log severities, ordered by implicit value from Trace 0 to Fatal 5.
 */
namespace MediaAssistant.Core.Services.LoggerService {
	/// <summary>
	/// ログの階層を表す列挙型
	/// </summary>
	public enum LogLevels {
		Trace,

		Debug,

		Info,

		Warn,

		Error,

		Fatal
	}
}
