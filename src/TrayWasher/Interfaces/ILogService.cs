namespace TrayWasher.Interfaces
{
    /// <summary>
    /// Writes the program's diagnostic messages to log4net.
    /// </summary>
    public interface ILogService
    {
        void LogMessage(object logValue);

        void SetLoggingLevel(log4net.Core.Level level);
    }
}
