using System.Collections.Generic;

namespace TrayWasher.Stubs
{
    /// <summary>
    /// One user of users.json, with the names of the applications the user may use.
    /// </summary>
    public record User(string Username, string Password, List<string> Applications);
}
