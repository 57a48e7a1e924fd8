/*
 * Checks a user's credentials for the credential dialog. The view supplies Username and the secure
 * Password, and CheckCredentialsCommand sends them to the authentication service. Access is
 * granted only when the returned user info lists the application named in ValidateCredentials.
 * Each check ends by raising exactly one of UserIsValidated or UserIsInvalidated, which the main
 * view model uses to set its authentication flag. ResetViewModelState clears the fields and hides
 * the error again.
 */
using Prism.Commands;
using Sentry;
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows;
using System.Windows.Input;
using TrayWasher.Interfaces;
using TrayWasher.Models;
using TrayWasher.Models.Events;
using TrayWasher.Models.Middleware;

namespace TrayWasher.ViewModels
{
    /// <summary>
    /// Holds the logic for authentication
    /// </summary>
    public class AuthenticationViewModel : ViewModelBase, IAuthenticationViewModel
    {
        /// <summary>
        /// Written by the view. The private getter keeps reads inside this class, and
        /// ResetViewModelState sets it back to null.
        /// </summary>
        public SecureString Password { private get; set; }

        #region Events
        public delegate void UserIsInvalidatedEventHandler(object sender, UserIsInvalidatedEventArgs e);
        public event UserIsInvalidatedEventHandler UserIsInvalidated;

        public delegate void UserIsValidatedEventHandler(object sender, UserIsValidatedEventArgs e);
        public event UserIsValidatedEventHandler UserIsValidated;
        #endregion


        #region Properties
        /// <summary>
        /// Username property
        /// </summary>
        private string _username = "";
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        /// <summary>
        /// Error Message property
        /// </summary>
        private Visibility _errorMessageVisibility = Visibility.Hidden;
        /// <summary>
        /// Shown after an exception or after a login without access. Only ResetViewModelState hides
        /// it again.
        /// </summary>
        public Visibility ErrorMessageVisibility
        {
            get => _errorMessageVisibility;
            set => SetProperty(ref _errorMessageVisibility, value);
        }
        #endregion

        private readonly IAuthenticationService _authenticationService;

        public AuthenticationViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// Verify Credentials
        /// </summary>
        public ICommand CheckCredentialsCommand => new DelegateCommand<object>(CheckCredentials);

        /// <summary>
        /// Any exception from the login call or from reading its response is sent to Sentry and
        /// counted as a failure. Either way, each check raises exactly one of the two events.
        /// </summary>
        private void CheckCredentials(object obj)
        {
            bool authenticated;
            try
            {
                authenticated = ValidateCredentials(Username, Password);
            }
            catch (Exception e)
            {
                ErrorMessageVisibility = Visibility.Visible;
                authenticated = false;
                SentrySdk.CaptureException(e);
            }

            if (authenticated)
            {
                UserIsValidatedEvent();
            }
            else
            {
                UserIsInvalidatedEvent();
            }
        }

        /// <summary>
        /// Fire off failed attempt event
        /// </summary>
        public void UserIsInvalidatedEvent()
        {
            var message = new UserIsInvalidatedEventArgs(true);
            UserIsInvalidated.Invoke(this, message);
        }

        /// <summary>
        /// Fire off successful authentication event
        /// </summary>
        public void UserIsValidatedEvent()
        {
            // These arguments are always built with true. OnUserValidated in the main view model
            // checks that flag before setting its authentication state.
            var message = new UserIsValidatedEventArgs(true);
            UserIsValidated.Invoke(this, message);
        }

        /// <summary>
        /// Send request to middleware to validate credentials
        /// </summary>
        public bool ValidateCredentials(string username, SecureString password)
        {
            // NetworkCredential turns the SecureString into a plain string, which is what the
            // login request carries.
            var passwordString = new NetworkCredential(string.Empty, password).Password;

            var request = new LoginRequest()
            {
                Username = username,
                Password = passwordString
            };

            var response = _authenticationService.Login(request);

            // The name match is exact and case-sensitive, so a login that succeeds but lacks this
            // entry still fails. A null UserInfo or Applications throws here and is caught by
            // CheckCredentials.
            var authorized = response.UserInfo.Applications.Any(application => application.Name == "Tray Washer");

            if (!authorized)
            {
                ErrorMessageVisibility = Visibility.Visible;
            }

            return authorized;
        }

        /// <summary>
        /// Clear creds
        /// </summary>
        public void ResetViewModelState()
        {
            ErrorMessageVisibility = Visibility.Hidden;
            Username = "";
            Password = null;
        }
    }
}
