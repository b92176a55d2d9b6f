/*
 * Tests the level mapping done by LoggerFactoryProxy. Loggers from the proxy forward each entry to
 * an inner factory, here one that appends category and level to a list shared by the test. Evvovik
 * categories keep their level. Other categories, when NonEvvovikMaxLogLevel is set, are written at
 * a lowered level, and IsEnabled is asked about that lowered level.
 */
using System;
using System.Collections.Generic;
using Evvovik.Logging;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Evvovik.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// xUnit creates a fresh instance of the class for each test, so each test sees only its
        /// own writes.
        /// </summary>
        private readonly List<(string Category, LogLevel Level)> _written = new();

        /// <summary>
        /// A null cap leaves NonEvvovikMaxLogLevel unset.
        /// </summary>
        private ILogger Create(string category, LogLevel? cap)
            => new LoggerFactoryProxy(new RecordingFactory(_written), new LoggerFactoryProxyOptions { NonEvvovikMaxLogLevel = cap }).CreateLogger(category);

        /// <summary>
        /// With an Information cap, IdentityServer4 Debug becomes Trace, Warning becomes
        /// Information and Error stays Error. The EF Core database category is lowered further, for
        /// example Error to Debug. EvvovikFoo has no dot after the prefix, is not treated as
        /// Evvovik, and its Warning is lowered.
        /// </summary>
        [Theory]
        [InlineData("Evvovik.Tray", LogLevel.Warning, LogLevel.Warning)]
        [InlineData("Evvovik.Tray", LogLevel.Debug, LogLevel.Debug)]
        [InlineData("IdentityServer4.Hosting", LogLevel.Debug, LogLevel.Trace)]
        [InlineData("IdentityServer4.Hosting", LogLevel.Warning, LogLevel.Information)]
        [InlineData("IdentityServer4.Hosting", LogLevel.Error, LogLevel.Error)]
        [InlineData("EvvovikFoo", LogLevel.Warning, LogLevel.Information)]
        [InlineData("Microsoft.EntityFrameworkCore.Database", LogLevel.Error, LogLevel.Debug)]
        [InlineData("Microsoft.EntityFrameworkCore.Database", LogLevel.Information, LogLevel.Trace)]
        public void Proxy_maps_the_level_by_category(string category, LogLevel level, LogLevel written)
        {
            Create(category, LogLevel.Information).Log(level, "message");

            // Exactly one entry must be written, with the original category and the mapped level.
            Assert.Equal((category, written), Assert.Single(_written));
        }

        [Fact]
        public void Without_a_cap_non_Evvovik_categories_keep_their_level()
        {
            // With no cap, the Warning reaches the inner logger unchanged even though the category
            // is not an Evvovik one.
            Create("IdentityServer4.Hosting", null).LogWarning("message");

            Assert.Equal(LogLevel.Warning, Assert.Single(_written).Level);
        }

        [Fact]
        public void IsEnabled_asks_about_the_mapped_level()
        {
            // Debug is written as Trace, which the recording logger does not enable.
            var logger = Create("IdentityServer4.Hosting", LogLevel.Information);

            Assert.False(logger.IsEnabled(LogLevel.Debug));
            // Information, once mapped, still passes the recorder's Debug threshold.
            Assert.True(logger.IsEnabled(LogLevel.Information));
        }

        /// <summary>
        /// Gives every category a RecordingLogger that appends to the same list; added providers
        /// are ignored.
        /// </summary>
        private class RecordingFactory : ILoggerFactory
        {
            private readonly List<(string, LogLevel)> _written;

            public RecordingFactory(List<(string, LogLevel)> written) => _written = written;

            public ILogger CreateLogger(string categoryName) => new RecordingLogger(categoryName, _written);

            public void AddProvider(ILoggerProvider provider) { }

            public void Dispose() { }
        }

        private class RecordingLogger : ILogger
        {
            private readonly string _category;
            private readonly List<(string, LogLevel)> _written;

            public RecordingLogger(string category, List<(string, LogLevel)> written) => (_category, _written) = (category, written);

            /// <summary>
            /// Every call is recorded whatever IsEnabled says; the state, message and exception are
            /// dropped.
            /// </summary>
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
                => _written.Add((_category, logLevel));

            /// <summary>
            /// Trace is the only level reported as disabled, which lets a test tell whether
            /// IsEnabled was asked about the original level or the mapped one.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Debug;

            public IDisposable BeginScope<TState>(TState state) => null;
        }
    }
}
