using log4net;
using System.Windows;
using System.Windows.Controls;
using TrayWasher.Interfaces;
using TrayWasher.Models.Events;
using TrayWasher.ViewModels;

namespace TrayWasher
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private ITrayWasherViewModel _viewModel;

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings resolve against the view model
        /// as the XAML is built, and the handlers are attached before Loaded calls Init.
        /// </summary>
        public MainWindow(ITrayWasherViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
            
            RegisterEvents();
            
            InitializeComponent();
        }

        /// <summary>
        /// Register events from the view model
        /// </summary>
        private void RegisterEvents()
        {
            _viewModel.MessageAdded += _viewModel_MessageAdded;
            _viewModel.ResetCount += _viewModel_ResetCount;
        }

        /// <summary>
        /// On Reset
        /// </summary>
        private void _viewModel_ResetCount(object sender, System.EventArgs e)
        {
            var message = "Are you sure you want to clear the counts?";
            var caption = "Clear Counts?";
            var buttons = MessageBoxButton.YesNo;
            // Counts are cleared only when the user answers Yes; No leaves them untouched.
            var result = MessageBox.Show(message, caption, buttons);

            if (result == MessageBoxResult.Yes)
            {
                _viewModel.ResetCounts();
            }
        }

        /// <summary>
        /// Auto scroll messages
        /// </summary>
        private void _viewModel_MessageAdded(object sender, MessageLogAddedEventArgs e)
        {
            // Invoke runs the scroll on the UI thread, whichever thread raised the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageLog.ScrollIntoView(e.MessageAdded);
            });
        }

        private void Tray_Washer_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Init();
        }

        /// <summary>
        /// Hands the chosen status to the view model, where it waits for an authenticated Apply.
        /// Also runs during InitializeComponent for the pre-selected item, so the item is read
        /// from the sender.
        /// </summary>
        private void StatusForPushArmChange(object sender, SelectionChangedEventArgs e)
        {
            var item = (ComboBoxItem)((ComboBox)sender).SelectedItem;
            _viewModel.ChangePendingStatusThatArmPushes(item.Content.ToString());
        }
    }
}
