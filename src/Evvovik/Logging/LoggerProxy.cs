/*
 * Wraps another ILogger and rewrites each level in both logging and enabled checks, so filtering
 * and output stay consistent; scopes pass straight through.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{

	public class LoggerProxy : ILogger
	{
		private readonly ILogger	_logger;
		private readonly LogLevel	_maxLogLevel;
		private readonly bool		_isEntityFramework;

		public LoggerProxy(ILogger logger, LogLevel maxLogLevel, bool isEntityFramework)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_maxLogLevel = maxLogLevel;
			_isEntityFramework = isEntityFramework;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			logLevel = GetLogLevel(logLevel);
			_logger.Log(logLevel, eventId, state, exception, formatter);
		}

		public bool IsEnabled(LogLevel logLevel)
		{
			logLevel = GetLogLevel(logLevel);
			return _logger.IsEnabled(logLevel);
		}

		private LogLevel GetLogLevel(LogLevel logLevel)
		{
			// Error and Critical skip the cap. For Entity Framework they drop to Debug, which is
			// returned here and so is not lowered further to Trace.
			if (logLevel >= LogLevel.Error)
				return !_isEntityFramework ? logLevel : LogLevel.Debug;

			if (logLevel == LogLevel.Debug)
				return LogLevel.Trace;

			// With a cap of Information, a Warning is logged as Information.
			if (logLevel > _maxLogLevel)
				logLevel = _maxLogLevel;

			return logLevel;
		}

		public IDisposable BeginScope<TState>(TState state)
			=> _logger.BeginScope(state);
	}

}
