using TrayWasher.Models.Middleware;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// The middleware's tray washer calls: events, shift counts and tray checks.
    /// </summary>
    public interface IMiddlewareTrayWasherService
    {
        void LogEvent(LogEvent logEvent);

        TrayCounts GetCounters();

        bool CanTrayBeUsed(string barcode);

        bool ReturnTrayAtWasher(string barcode);
    }
}
