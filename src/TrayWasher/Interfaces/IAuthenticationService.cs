using TrayWasher.Models.Middleware;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// Checks a user's credentials with the middleware.
    /// </summary>
    public interface IAuthenticationService
    {
        LoginResponse Login(LoginRequest loginRequest);
    }
}
