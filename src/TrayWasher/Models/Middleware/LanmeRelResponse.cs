namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// The middleware's answer to a tray booking.
    /// </summary>
    public class LanmeRelResponse
    {
        public bool Success { get; set; }
    }
}
