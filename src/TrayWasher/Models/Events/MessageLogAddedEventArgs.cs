using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// A line was added to the on-screen message log.
    /// </summary>
    public class MessageLogAddedEventArgs : EventArgs
    {
        public LogMessage MessageAdded { get; }

        public MessageLogAddedEventArgs(LogMessage messageAdded)
        {
            MessageAdded = messageAdded;
        }
    }
}
