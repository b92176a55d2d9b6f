using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{

	/// <summary>
	/// Another hack. IDS4 doesn't differenciate between warnings that are meant as debug output, and actual
	/// warnings that need to be treated. Until a better solution comes along, we can use this filter.
	/// </summary>
	public class LoggerFactoryProxyOptions
	{
		/// <summary>
		/// Null turns the cap off for non-Evvovik categories; Entity Framework categories are
		/// always capped at Trace.
		/// </summary>
		public LogLevel? NonEvvovikMaxLogLevel { get; set; }
	}

}
