/*
 * Lets the credentials dialog's owner learn through one of two events whether a login passed, and
 * put the view model back to its start state.
 */
using TrayWasher.ViewModels;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// The credentials dialog's view model.
    /// </summary>
    public interface IAuthenticationViewModel
    {
        event AuthenticationViewModel.UserIsValidatedEventHandler UserIsValidated;

        event AuthenticationViewModel.UserIsInvalidatedEventHandler UserIsInvalidated;

        void ResetViewModelState();
    }
}
