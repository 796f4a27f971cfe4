/*
 * Routes MvvmCross trace output to Common.Logger, mapping Error and Warning to the matching log
 * levels and every other level to Trace, with the tag prefixed to the message.
 */
using System;
using MvvmCross.Platform.Platform;
namespace VelvoVia.Droid
{
    public class DebugTrace
        : IMvxTrace
    {
		public void Trace(MvxTraceLevel level, string tag, Func<string> message)
		{
			Trace(level, tag, message());
		}

		public void Trace(MvxTraceLevel level, string tag, string message)
		{
			Common.Logger.Log(level == MvxTraceLevel.Error ? Common.LogLevel.Error : level == MvxTraceLevel.Warning ? Common.LogLevel.Warning : Common.LogLevel.Trace, tag + ": " + message);
		}

		public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
		{
			try
			{
				Trace(level, tag, string.Format(message, args));
			}
			catch (FormatException)
			{
				// A format string whose placeholders don't match args throws FormatException; the
				// level and raw format are then logged as an error through a fixed two-placeholder
				// format, which matches its two arguments.
				Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level.ToString(), message);
			}
		}
    }
}
