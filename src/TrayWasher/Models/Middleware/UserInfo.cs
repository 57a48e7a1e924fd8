using System.Collections.Generic;

namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// The logged-in user and the applications the user may use.
    /// </summary>
    public class UserInfo
    {
        public List<ApplicationDto> Applications { get; set; }
    }
}
