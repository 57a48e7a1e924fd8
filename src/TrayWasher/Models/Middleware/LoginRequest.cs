namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// Credentials sent to the middleware's login.
    /// </summary>
    public class LoginRequest
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
