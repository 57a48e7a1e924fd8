/*
 * Code-behind for a credentials window that binds to an authentication view model and pushes each
 * password change into it as a SecureString. The window closes itself when the user cancels or
 * when the view model raises UserIsValidated, and either way of closing resets the view model's
 * state.
 */
using System.Windows;
using System.Windows.Controls;
using TrayWasher.Interfaces;
using TrayWasher.ViewModels;
using TrayWasher.Models.Events;

namespace TrayWasher
{
    /// <summary>
    /// Interaction logic for CredentialsCheck.xaml
    /// </summary>
    public partial class CredentialsCheck : Window
    {
        private readonly IAuthenticationViewModel _viewModel;

        public CredentialsCheck(IAuthenticationViewModel viewModel)
        {
            _viewModel = viewModel;
            this.DataContext = _viewModel;
            // The subscription is made before InitializeComponent, which only needs _viewModel to
            // be assigned first.
            RegisterEvents();
            InitializeComponent();
        }

        void Cancel(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        void RegisterEvents()
        {
            _viewModel.UserIsValidated += OnIsValidated;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // DataContext is cast to dynamic, so Password is set by runtime lookup on whatever
            // object is bound, and SecurePassword passes the text as a SecureString rather than a
            // plain string.
            if (this.DataContext != null)
            {
                ((dynamic)this.DataContext).Password = ((PasswordBox)sender).SecurePassword;
            }
        }

        void OnIsValidated(object sender, UserIsValidatedEventArgs e)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The reset runs on every close path, so both Cancel and a successful validation leave
            // the view model cleared for its next use.
            _viewModel.ResetViewModelState();
        }
    }
}
