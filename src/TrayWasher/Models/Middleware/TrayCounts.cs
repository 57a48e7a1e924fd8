using System.Collections.Generic;

namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// The middleware's tray counts for the current shift, one per status.
    /// </summary>
    public class TrayCounts
    {
        public List<TrayCount> AllTrayCounts { get; set; } = new List<TrayCount>();
    }
}
