using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;

namespace taldeTor.SnapACalorie.Views
{
    public partial class AddNewItem : PhoneApplicationPage
    {
        #region FIELDS
        /// <summary>
        /// The tasks are page fields with Completed handlers attached in the constructor, so a
        /// result still reaches the page when it is recreated after the task returns.
        /// </summary>
        CameraCaptureTask _CameraCapture = new CameraCaptureTask();
        PhotoChooserTask _PhotoChooser = new PhotoChooserTask();
        double _OriginalKJ;
        double _OriginalCAL;
        #endregion
        #region CONSTRUCTOR
        public AddNewItem()
        {
            InitializeComponent();

            CreateEvents();
        }
        #endregion
        #region FUNCTIONS
        void CreateEvents()
        {
            _CameraCapture.Completed += new EventHandler<PhotoResult>(
                (s, e) =>
                {
                    // A cancelled capture or choice is ignored, leaving any earlier image in
                    // place.
                    if (e.TaskResult == TaskResult.OK)
                    {
                        // Store the Stream for saving to Isolated Storage
                        App.ViewModel.SetImageForSave(e.ChosenPhoto);
                        // Show the image on screen
                        ShowImage(e.ChosenPhoto);
                    }
                });

            _PhotoChooser.Completed += new EventHandler<PhotoResult>(
                (s, e) =>
                {
                    if (e.TaskResult == TaskResult.OK)
                    {
                        // Store the Stream for saving to Isolated Storage
                        App.ViewModel.SetImageForSave(e.ChosenPhoto);
                        // Show the image on screen
                        ShowImage(e.ChosenPhoto);
                    }
                });
        }
        void ShowImage(Stream imageStream)
        {
            BitmapImage bmp = new BitmapImage();
            bmp.SetSource(imageStream);
            this.imgCapture.Source = bmp;
        }
        #endregion
        #region EVENTS
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            #region VALIDATION
            // Energy is always saved in calories. Kilojoule input is converted, for example 2093
            // kJ * 0.238845896628 = 499.9 cal.
            double energy = 0;
            // KJ is selected for data entry
            if(this.rbKilojoules.IsChecked == true && this.rbKilojoules.IsChecked != null)
            {
                // Validation
                if (this.tbKilojoules.Text != string.Empty)
                {
                    // Unparseable text sets energy to 0, which the check below rejects.
                    double.TryParse(this.tbKilojoules.Text, out energy);
                    energy = (energy * ViewModels.AppSettings.KJTOCAL);
                }
            }
            else
            {
                if (this.tbCalories.Text != string.Empty)
                {
                    double.TryParse(this.tbCalories.Text, out energy);
                }
            }

            // The energy check comes first, so its message shows before the image message.
            if (energy == 0)
            {
                MessageBox.Show("Please enter a value for Kilojoules or Calories.", "Value required", MessageBoxButton.OK);
                return;
            }

            // ImageForSave is set by the camera and photo chooser handlers.
            if (App.ViewModel.ImageForSave == null)
            {
                MessageBox.Show("Please select an Image.", "Image required", MessageBoxButton.OK);
                return;
            }
            #endregion

            // Adding new item
            App.ViewModel.AddNewCalorieItem(energy);

            // Clear UI
            this.imgCapture.Source = null;

            this.NavigationService.GoBack();
        }
        private void btnAddFromPictures_Click(object sender, RoutedEventArgs e)
        {
            this._PhotoChooser.Show();
        }
        private void bnAddFromCamera_Click(object sender, RoutedEventArgs e)
        {
            this._CameraCapture.Show();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }
        private void tbCalories_GotFocus(object sender, RoutedEventArgs e)
        {
            // Select which unit is to be saved into the calorie count table in App.ViewModel
            this.rbCalories.IsChecked = true;

            // Get the value in kj if any
            double kjValue = 0;
            // Unparseable or empty kilojoule text counts as 0 and clears the calorie box.
            double.TryParse(tbKilojoules.Text, out kjValue);

            // If the value is greater than zero get the calorie reading from it
            if (kjValue > 0)
            {
                // Want to do conversation only once when the user inputs valid kj values and
                // tabs to calories. Anymore back and forth, we just pass in the original values instead
                // to maintain accuracy, unless the kj value was changed since.
                if (_OriginalCAL == 0 || Math.Round(_OriginalCAL * ViewModels.AppSettings.CALTOKJ) != kjValue)
                {
                    // Reached when no calorie value was kept or the kilojoule value no longer
                    // matches it; for example 2500 kJ gives Math.Round(597.1) = 597.
                    this.tbCalories.Text = Math.Round(kjValue * ViewModels.AppSettings.KJTOCAL).ToString();
                }
                else
                {
                    // Example: 500 cal was converted to 2093 kJ. Since Math.Round(500 * 4.1868) =
                    // 2093 still matches, 500 is restored rather than converting 2093 back.
                    this.tbCalories.Text = _OriginalCAL.ToString();
                }
                // Reset the kj textbox so as not to confuse the user
                this.tbKilojoules.Text = "0";
            }
            else
            {
                this.tbCalories.Text = string.Empty;
            }
        }
        private void tbKilojoules_GotFocus(object sender, RoutedEventArgs e)
        {
            // Select which unit is to be saved into the calorie count table in App.ViewModel
            this.rbKilojoules.IsChecked = true;

            // Get the value in cal if any
            double calValue = 0;
            double.TryParse(tbCalories.Text, out calValue);

            // If the value is greater than zero get the kilojoules reading from it
            if (calValue > 0)
            {
                // Want to do conversation only once when the user inputs valid cal values and
                // tabs to kj. Anymore back and forth, we just pass in the original values instead
                // to maintain accuracy, unless the cal value was changed since.
                if (_OriginalKJ == 0 || Math.Round(_OriginalKJ * ViewModels.AppSettings.KJTOCAL) != calValue)
                {
                    // Example: 500 cal gives Math.Round(2093.4) = 2093 kJ.
                    this.tbKilojoules.Text = Math.Round(calValue * ViewModels.AppSettings.CALTOKJ).ToString();
                }
                else
                {
                    this.tbKilojoules.Text = _OriginalKJ.ToString();
                }

                // Reset the cal textbox so as not to confuse the user
                this.tbCalories.Text = "0";
            }
            else
            {
                this.tbKilojoules.Text = string.Empty;
            }
        }
        private void tbCalories_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text becomes "0", so the other box's GotFocus reads zero. Unparseable text
            // sets _OriginalCAL to 0, which forces a fresh conversion next time.
            if (tbCalories.Text == string.Empty)
                tbCalories.Text = "0";
            else
                double.TryParse(tbCalories.Text, out this._OriginalCAL);
        }
        private void tbKilojoules_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rule as for calories: empty becomes "0", and unparseable text resets
            // _OriginalKJ to 0.
            if (tbKilojoules.Text == string.Empty)
                tbKilojoules.Text = "0";
            else
                double.TryParse(tbKilojoules.Text, out this._OriginalKJ);

        }
        private void btnNutrition_Click(object sender, RoutedEventArgs e)
        {
            // Navigate to the nutrition page
            this.NavigationService.Navigate(new Uri("/Views/Nutrition.xaml", UriKind.Relative));
        }
        #endregion
    }
}
