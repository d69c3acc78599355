using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// The toolkit's log level: most of its scripts check it and log only while it is above NONE.
	/// </summary>
	public static class DebugU
	{
		public enum LogLevel
		{
			NONE,
			ALL
		}

		/// <summary>
		/// The current log level; NONE by default.
		/// </summary>
		public static LogLevel logLevel = LogLevel.NONE;

		/// <summary>
		/// Whether logLevel is above NONE;
		/// </summary>
		public static bool enabled
		{
			get{ return logLevel > LogLevel.NONE; }
		}
	}
}
