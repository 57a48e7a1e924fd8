/*
 * Declares what the main window uses of its view model: start-up through Init, events for new log
 * lines and count resets, and calls that reset the counts and change the pending arm-push status.
 */
using TrayWasher.ViewModels;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// The main window's view model.
    /// </summary>
    public interface ITrayWasherViewModel
    {
        event TrayWasherViewModel.MessageLogAddedEventHandler MessageAdded;

        event TrayWasherViewModel.ResetCountEventHandler ResetCount;

        void Init();

        void ResetCounts();

        void ChangePendingStatusThatArmPushes(string newStatus);
    }
}
