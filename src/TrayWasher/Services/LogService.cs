/*
 * Writes messages at Debug level through one static log4net logger named after LogService, and
 * lets callers change that logger's level while the program runs.
 */
using TrayWasher.Interfaces;
using System.Reflection;
using log4net;
using log4net.Repository.Hierarchy;

namespace TrayWasher.Services
{
    public class LogService : ILogService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public void LogMessage(object logValue)
        {
            // A null logValue throws here.
            log.Debug(logValue.ToString());
        }

        public void SetLoggingLevel(log4net.Core.Level level)
        {
            ((Logger)log.Logger).Level = level;
        }
    }
}
