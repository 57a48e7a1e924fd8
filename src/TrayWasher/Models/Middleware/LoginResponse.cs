namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// The middleware's answer to a login.
    /// </summary>
    public class LoginResponse
    {
        public UserInfo UserInfo { get; set; }
    }
}
