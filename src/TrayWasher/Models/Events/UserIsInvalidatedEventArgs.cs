using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// The login failed or the user may not use the tray washer.
    /// </summary>
    public class UserIsInvalidatedEventArgs : EventArgs
    {
        public bool Invalidated { get; }

        public UserIsInvalidatedEventArgs(bool invalidated)
        {
            Invalidated = invalidated;
        }
    }
}
