/*
 * Settings page whose text boxes each show a placeholder value that clears when the box gets focus
 * and is restored when it loses focus. On losing focus, each box is parsed and kept only when it
 * falls in its allowed range; any other entry falls back to the placeholder. The save button
 * reloads counts on the shared view model and then goes to the main page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Tasks;
using Microsoft.Devices;
using System.Windows.Resources;
using GalaSoft.MvvmLight.Messaging;
using System.Data.Linq;
using taldeTor.SnapACalorie.Resources;
using System.Windows.Media.Effects;

namespace taldeTor.SnapACalorie
{
    public partial class AppSettings : PhoneApplicationPage
    {
        public AppSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Navigate pushes a new MainPage entry onto the back stack instead of returning to the
        /// earlier one.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            App.ViewModel.LoadCounts();

            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void tbMyWeight_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears only the exact placeholder "0", which the LostFocus handler writes back, so a
            // value the user entered is left in place.
            if (tbMyWeight.Text.Trim() == "0") { tbMyWeight.Text = string.Empty; }
        }

        private void tbMyWeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMyWeight.Text.Trim() == string.Empty) { tbMyWeight.Text = "0"; }

            // currently only supporting values to 999 LBS
            double meWeight = 0;
            bool isParsed = double.TryParse(tbMyWeight.Text.Trim(), out meWeight);
            // The range excludes zero: "150.5" stays, while "1000", "0", "-5" or "abc" all become
            // "0".
            tbMyWeight.Text = isParsed ? (meWeight > 0 && meWeight <= 999 ? meWeight.ToString() : "0") : "0";
        }

        private void tbMyHeight_GotFocus(object sender, RoutedEventArgs e)
        {
            // Must match the "0.00" that LostFocus writes, or the placeholder would not clear on
            // focus.
            if (tbMyHeight.Text.Trim() == "0.00") { tbMyHeight.Text = string.Empty; }
        }

        private void tbMyHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMyHeight.Text.Trim() == string.Empty) { tbMyHeight.Text = "0.00"; }

            // currently only supporting values to 9 FT
            double meHeight = 0;
            bool isParsed = double.TryParse(tbMyHeight.Text.Trim(), out meHeight);
            // "5.9" is kept and "10" becomes "0.00"; a kept value is rewritten with ToString, so
            // "5.90" shows as "5.9".
            tbMyHeight.Text = isParsed ? (meHeight > 0 && meHeight <= 9 ? meHeight.ToString() : "0.00") : "0.00";
        }

        private void tbMyAge_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbMyAge.Text.Trim() == "0") { tbMyAge.Text = string.Empty; }
        }

        private void tbMyAge_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMyAge.Text.Trim() == string.Empty) { tbMyAge.Text = "0"; }

            // currently only supporting ages to 99
            int meAge = 0;
            // Parsed as an integer, so "25.5" fails and the box resets to "0".
            bool isParsed = int.TryParse(tbMyAge.Text.Trim(), out meAge);
            tbMyAge.Text = isParsed ? (meAge >0 && meAge <= 99 ? meAge.ToString() : "0") : "0";
        }

        private void tbTotalEnergy_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbTotalEnergy.Text.Trim() == "0") { tbTotalEnergy.Text = string.Empty; }
        }

        private void tbTotalEnergy_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbTotalEnergy.Text.Trim() == string.Empty) { tbTotalEnergy.Text = "0"; }

            // currently only supporting total energy of up to 99,999
            double meTotalEnergy = 0;
            bool isParsed = double.TryParse(tbTotalEnergy.Text.Trim(), out meTotalEnergy);
            // Accepts values above 0 up to 99999; "120000" resets to "0".
            tbTotalEnergy.Text = isParsed ? (meTotalEnergy > 0 && meTotalEnergy <= 99999 ? meTotalEnergy.ToString() : "0") : "0";
        }

        private void tbHoursPerWeek_GotFocus(object sender, RoutedEventArgs e)
        {
            // Here "1.2" is both the placeholder and the fallback value, so unlike the other
            // boxes, invalid input reverts to 1.2 instead of 0.
            if (tbHoursPerWeek.Text.Trim() == "1.2") { tbHoursPerWeek.Text = string.Empty; }
        }

        private void tbHoursPerWeek_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbHoursPerWeek.Text.Trim() == string.Empty) { tbHoursPerWeek.Text = "1.2"; }

            // currently only supporting up to 2 hours per week
            double meActivityLevel = 0;
            bool isParsed = double.TryParse(tbHoursPerWeek.Text.Trim(), out meActivityLevel);
            // Values above 0 up to 2 are kept: "1.5" stays, while "3" or "0" become "1.2".
            tbHoursPerWeek.Text = isParsed ? (meActivityLevel > 0 && meActivityLevel <= 2 ? meActivityLevel.ToString() : "1.2") : "1.2";
        }
    }
}
