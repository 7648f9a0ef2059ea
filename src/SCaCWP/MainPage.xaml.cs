using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace taldeTor.SnapACalorie
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Set the data context of the page to the view model
            DataContext = App.ViewModel;
        }

        /// <summary>
        /// State survives the page being tombstoned but is empty on a fresh launch, so the panorama
        /// position is restored only when coming back to a kept page.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // When the page is first navigated to, we restore the current page we were looking at.
            // We need to store the page index through out the app as the user will be able to exit and
            // return to the app.
            if(this.State.ContainsKey("PageIndex"))
            {
                // The stored value is the boxed int from SelectedIndex and must be within
                // panMain.Items. DefaultItem is set because the panorama's SelectedIndex cannot be
                // assigned.
                panMain.DefaultItem = panMain.Items[(int)State["PageIndex"]];
            }

            // Fill in default items when there are none
            App.ViewModel.CheckEmptySettings();
        }
        /// <summary>
        /// Runs on every navigation away, including to AddNewItem, AppSettings and the feedback or
        /// review tasks, so data is saved each time.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Saves the Data stored in the temp collection to IsolationStorage just in case the user goes off
            // the app and does not save his entries
            App.ViewModel.SaveData();
            // Save the page index in case the user exits the app and then returns
            this.State["PageIndex"] = this.panMain.SelectedIndex;
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = "Feedback: Snap a Calorie";
            emailComposeTask.Body = "";
            emailComposeTask.To = "App Support <support@calorieapp.example>";

            emailComposeTask.Show();
        }

        private void btnRate_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        private void panMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The action buttons belong only to the panorama item at index 1. The visibility
            // checks keep each animation from restarting when the buttons are already in that
            // state.
            if (panMain.SelectedIndex == 1)
            {
                if (grdActionButtons.Visibility == Visibility.Collapsed)
                {
                    grdActionButtons.Visibility = Visibility.Visible;
                    anmHideActionButtons.Begin();
                }
            }
            else
            {
                if (grdActionButtons.Visibility == Visibility.Visible)
                {
                    // Visibility is not changed here; only the reverse storyboard is started.
                    anmHideActionButtonsReverse.Begin();
                }
            }
        }

        private void btnGoToSettings_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/AppSettings.xaml", UriKind.Relative));
        }

        private void btnAddNewItem_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/AddNewItem.xaml", UriKind.Relative));
        }
    }
}
