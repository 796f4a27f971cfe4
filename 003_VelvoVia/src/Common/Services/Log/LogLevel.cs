/*
 * Log severities numbered 0 to 4, and matching filter thresholds; Silent is 5, above Error.
 */
namespace Common
{
	public enum LogLevel
	{
		Disabled = 0,
		Trace,
		Info,
		Warning,
		Error
	}

	public enum LogFilterLevel
	{
		Verbose = (int)LogLevel.Trace,
		Info = (int)LogLevel.Info,
		Warning = (int)LogLevel.Warning,
		Error = (int)LogLevel.Error,
		Silent = 5
	}


}
