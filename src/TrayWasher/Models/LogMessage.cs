namespace TrayWasher.Models
{
    /// <summary>
    /// One line of the on-screen message log.
    /// </summary>
    public class LogMessage
    {
        public string Message { get; }

        public LogMessage(string message)
        {
            Message = message;
        }
    }
}
