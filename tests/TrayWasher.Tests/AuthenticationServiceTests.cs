/*
 * Tests AuthenticationService against a local HTTP peer. A login must post the credentials to
 * /api/Account/Login and map the JSON answer onto UserInfo, and a port with nothing listening must
 * make Login throw.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Middleware;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    public class AuthenticationServiceTests
    {
        /// <summary>
        /// Only MiddlewareURL is set. Both tests pass a base address that ends with a slash, so the
        /// login route is appended to it.
        /// </summary>
        private static AuthenticationService Service(string middlewareURL) =>
            new AuthenticationService(Options.Create(new ScannerConfiguration { MiddlewareURL = middlewareURL }));

        [Fact]
        public async Task LoginPostsTheCredentialsAndReturnsTheUsersApplications()
        {
            await using var middleware = await HttpPeer.Start();
            // The answer uses camelCase names, and the assert below shows that they still reach
            // UserInfo.Applications.
            middleware.Answer = "{\"userInfo\":{\"applications\":[{\"name\":\"Tray Washer\"}]}}";

            var response = Service(middleware.Url).Login(new LoginRequest { Username = "operator", Password = "washer" });

            Assert.Equal("Tray Washer", Assert.Single(response.UserInfo.Applications).Name);
            Assert.Equal(("POST", "/api/Account/Login"), (middleware.Method, middleware.Path));
            var body = JObject.Parse(middleware.Body);
            // Names are matched case-insensitively, so the test holds whether the body says
            // Username or username.
            Assert.Equal(("operator", "washer"),
                ((string)body.GetValue("Username", StringComparison.OrdinalIgnoreCase), (string)body.GetValue("Password", StringComparison.OrdinalIgnoreCase)));
        }

        [Fact]
        public void LoginThrowsWhenNothingListens()
        {
            // FreePort gives a port that nothing listens on, so the connection itself fails.
            var service = Service($"http://127.0.0.1:{HttpPeer.FreePort()}/");

            // ThrowsAny passes for any exception type, derived ones included.
            Assert.ThrowsAny<Exception>(() => service.Login(new LoginRequest { Username = "operator", Password = "washer" }));
        }
    }
}
