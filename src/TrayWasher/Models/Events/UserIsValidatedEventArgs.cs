using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// The user logged in and may use the tray washer.
    /// </summary>
    public class UserIsValidatedEventArgs : EventArgs
    {
        public bool Validated { get; }

        public UserIsValidatedEventArgs(bool validated)
        {
            Validated = validated;
        }
    }
}
