/*
 * Sends the login request as a JSON POST to the account login endpoint under the configured
 * middleware URL and returns the deserialized LoginResponse. A transport error that RestSharp
 * records is rethrown as a general exception, with the original error kept as its inner exception.
 */
using System;
using RestSharp;
using TrayWasher.Interfaces;
using TrayWasher.Models;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Middleware;
using Microsoft.Extensions.Options;

namespace TrayWasher.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private ScannerConfiguration _scannerConfiguration;
        private readonly RestClient _restClient;

        public AuthenticationService(IOptions<ScannerConfiguration> scannerConfig)
        {
            _scannerConfiguration = scannerConfig.Value;
            _restClient = new RestClient();
        }

        public LoginResponse Login(LoginRequest loginRequest)
        {
            // The path is joined to MiddlewareURL by plain string concatenation, so the configured
            // URL needs its trailing slash for the two to join correctly.
            var request = new RestRequest(_scannerConfiguration.MiddlewareURL + "api/Account/Login", Method.Post)
                .AddJsonBody(loginRequest, "application/json");

            var response = _restClient.Execute<LoginResponse>(request);

            if (response.ErrorException != null)
            {
                throw new Exception("Error contacting the authentication server.", response.ErrorException);
            }

            return response.Data;
        }
    }
}
