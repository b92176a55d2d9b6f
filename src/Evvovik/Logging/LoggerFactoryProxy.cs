/*
 * Wraps an inner logger factory so that loggers for selected categories come back inside a
 * LoggerProxy carrying a level and an Entity Framework flag, while provider registration and
 * disposal pass straight to the inner factory.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{

	public class LoggerFactoryProxy : ILoggerFactory
	{
		private readonly ILoggerFactory			_loggerFactory;
		private readonly LoggerFactoryProxyOptions	_options;

		/// <summary>
		/// Both arguments are required, so a null fails at construction instead of on first logger
		/// creation.
		/// </summary>
		public LoggerFactoryProxy(ILoggerFactory loggerFactory, LoggerFactoryProxyOptions options)
		{
			_loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
			_options = options ?? throw new ArgumentNullException(nameof(options));
		}

		public ILogger CreateLogger(string categoryName)
		{
			ILogger logger = _loggerFactory.CreateLogger(categoryName);
			// Entity Framework categories are matched first, so the Evvovik check never applies to
			// them.
			if (categoryName.StartsWith(WellKnownLoggingSources.EntityFramework, StringComparison.OrdinalIgnoreCase))
				logger = new LoggerProxy(logger, LogLevel.Trace, isEntityFramework: true);
			else if (_options.NonEvvovikMaxLogLevel != null && !categoryName.StartsWith(WellKnownLoggingSources.Evvovik, StringComparison.OrdinalIgnoreCase))
				logger = new LoggerProxy(logger, _options.NonEvvovikMaxLogLevel.Value, isEntityFramework: false);
			// When NonEvvovikMaxLogLevel is null, every non-Entity-Framework category comes back
			// unwrapped; categories starting with the Evvovik prefix, in any letter case, are
			// never wrapped.
			return logger;
		}

		public void AddProvider(ILoggerProvider provider)
			=> _loggerFactory.AddProvider(provider);

		public void Dispose()
			=> _loggerFactory.Dispose();
	}

}
