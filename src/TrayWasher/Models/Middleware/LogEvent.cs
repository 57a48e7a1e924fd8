using System.Collections.Generic;

namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// An event of the station, posted to the middleware with its values.
    /// </summary>
    public class LogEvent
    {
        public string EventName { get; set; }

        public List<EventValueDto> EventValues { get; set; } = new List<EventValueDto>();

        public LogEvent(string eventName)
        {
            EventName = eventName;
        }

        public LogEvent(string eventName, string valueName, string value)
            : this(eventName)
        {
            EventValues.Add(new EventValueDto(valueName, value));
        }
    }
}
