/*
 * Checks that LogService.SetLoggingLevel gates what reaches log4net appenders. A MemoryAppender is
 * wired to the repository of LogService's assembly, and only the message logged after switching
 * from Off to Debug may be captured.
 */
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    public class LogServiceTests
    {
        [Fact]
        public void OnlyMessagesLoggedAtDebugLevelReachTheAppenders()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LogService).Assembly), appender);
            var logger = new LogService();

            logger.SetLoggingLevel(Level.Off);
            logger.LogMessage("level test: off");
            logger.SetLoggingLevel(Level.Debug);
            logger.LogMessage("level test: debug");

            // Filtering on the prefix ignores other events the shared repository may hold.
            var messages = appender.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("level test"));
            Assert.Equal(new[] { "level test: debug" }, messages);
        }
    }
}
