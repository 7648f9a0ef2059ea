/*
 * A view model that logs photographed food items and daily calorie counts in a local database and
 * exposes day, week and month totals for the UI. Each CalorieItem is a reusable food entry and
 * each CalorieCount holds the calories logged for one item on one date. Call LoadData first; it
 * fills the collections that the commands and LoadCounts use. After each change the code submits
 * to the database and then reruns LoadCounts. LoadCounts recomputes totals and remaining energy
 * and updates the first active tile. Pictures are reduced to small JPEGs and held in ImageForSave
 * until AddNewCalorieItem stores them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Diagnostics;
using taldeTor.SnapACalorie.TableData;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using taldeTor.SnapACalorie.Resources;

namespace taldeTor.SnapACalorie.ViewModels {
    public class CalorieItemViewModel : ViewModelBase {

        /// <summary>
        /// Target size passed to the JPEG decoder and encoder in GetImageBytes, so every stored
        /// picture is reduced to fit 180 by 180.
        /// </summary>
        public static int IMAGE_WIDTH = 180;
	    public static int IMAGE_HEIGHT = 180;

        /// <summary>
        /// Number of items a trial user may hold; CheckTrial refuses to add once
        /// CalorieItemModel.Count equals this value.
        /// </summary>
        private int TRIALCOUNT = 6;

        public event EventHandler ItemAdded;
        
        #region Helpers

        public CalorieItemDataContext CalorieItemDB { get; set; }
        /// <summary>
        /// Static and set once by the constructor through DetermineIsTrial.
        /// </summary>
        public static bool IsTrial { get; private set; }

        private bool IsDataLoaded { get; set; }

        /// <summary>
        /// Number of distinct days this month and this week with a positive count, never less than
        /// 1. LoadCounts sets them and CalculateCountsRemaining multiplies the daily allowance by
        /// them.
        /// </summary>
        private int _MonthDaysCount;
        private int _WeekDaysCount;

        #endregion

        #region Models

        /// <summary>
        /// All food items in the database, loaded once by LoadData and null until then.
        /// </summary>
        private ObservableCollection<CalorieItem> _CalorieItemModel;
        public ObservableCollection<CalorieItem> CalorieItemModel {
            get {
                return _CalorieItemModel;
            }
            set {
                if (_CalorieItemModel != value) {
                    _CalorieItemModel = value;
                    RaisePropertyChanged("CalorieItemModel");
                }
            }
        }

        /// <summary>
        /// Only the counts dated today (same day of year and year), not the full history.
        /// </summary>
        private ObservableCollection<CalorieCount> _CalorieCountModel;
        public ObservableCollection<CalorieCount> CalorieCountModel {
            get {
                return _CalorieCountModel;
            }
            set {
                if (_CalorieCountModel != value) {
                    _CalorieCountModel = value;
                    RaisePropertyChanged("CalorieCountModel");
                }
            }
        }

        #endregion
        
        #region Public Properties

        private Visibility _ShowNoItemsMessage;
        public Visibility ShowNoItemsMessage {
            get {
                return _ShowNoItemsMessage;
            }
            set {
                if (_ShowNoItemsMessage != value) {
                    _ShowNoItemsMessage = value;
                    RaisePropertyChanged("ShowNoItemsMessage");
                }
            }
        }

        private Visibility _ShowNoSettingsMessage = Visibility.Collapsed;
        public Visibility ShowNoSettingsMessage {
            get {
                return _ShowNoSettingsMessage;
            }
            set {
                if (_ShowNoSettingsMessage != value) {
                    _ShowNoSettingsMessage = value;
                    RaisePropertyChanged("ShowNoSettingsMessage");
                }
            }
        }

        private AppSettings _AppSettings;
        public AppSettings AppSettings {
            get {
                return _AppSettings;
            }
            private set {
                if (_AppSettings != value) {
                    _AppSettings = value;
                    RaisePropertyChanged("AppSettings");
                }
            }
        }

        private string _AllowedEnergyMessage = string.Empty;
        public string AllowedEnergyMessage {
            get {
                return _AllowedEnergyMessage;
            }
            set {
                if (_AllowedEnergyMessage != value) {
                    _AllowedEnergyMessage = value;
                    RaisePropertyChanged("AllowedEnergyMessage");
                }
            }
        }

        private string _BMIMessage = string.Empty;
        /// <summary>
        /// Parses weight and height as text and treats unparsable values as 0. Example in
        /// kilograms: weight "70" and height "1.75" give 70 / 3.0625 = 22.857, shown as "Your BMI:
        /// 22.9".
        /// </summary>
        public string BMIMessage {
            get {
                var mass = 0d;
                var height = 0d;

                double.TryParse(AppSettings.MyWeight, out mass);
                double.TryParse(AppSettings.MyHeight, out height);
                
                // When the user has not chosen kilograms, both values are converted to metric
                // first, weight rounded to one decimal and height to two.
                if (!AppSettings.UomWeightKgs) {
                    mass = Math.Round(mass * AppSettings.LBSTOKG, 1);
                    height = Math.Round(height * AppSettings.FTTOMT, 2);
                }

                var bmi = mass / (height * height);
                return string.Format("Your BMI: {0}", bmi.ToString("#0.0"));
            } 
        }

        /// <summary>
        /// Fixed split of the allowed energy: 55% carbohydrate, 25% fat, 20% protein. For
        /// AllowedEnergy 2000 the three getters give 1100, 500 and 400, each followed by the energy
        /// unit.
        /// </summary>
        public string AllowedCarbs {
            get {
                return string.Format("{0} {1}", Math.Round(AppSettings.AllowedEnergy * 0.55), AppSettings.EnergyUom);
            }
        }

        public string AllowedFat {
            get {
                return string.Format("{0} {1}", Math.Round(AppSettings.AllowedEnergy * 0.25), AppSettings.EnergyUom);
            }
        }

        public string AllowedProtein {
            get {
                return string.Format("{0} {1}", Math.Round(AppSettings.AllowedEnergy * 0.20), AppSettings.EnergyUom);
            }
        }

        private byte[] _ImageForSave;
        /// <summary>
        /// Raises no change notification. SetImageForSave writes it, and so does GetImageBytes as a
        /// side effect. AddNewCalorieItem reads it and clears it after a successful add.
        /// </summary>
        public byte[] ImageForSave {
            get {
                return _ImageForSave;
            }
            set {
                if (_ImageForSave != value) {
                    _ImageForSave = value;
                }
            }
        }

        /// <summary>
        /// Add and Remove change today's count for an item by one serving, the item's
        /// TotalCalories.
        /// </summary>
        public RelayCommand<CalorieItem> AddCountCommand { get; set; }
        public RelayCommand<CalorieItem> RemoveCountCommand { get; set; }

        public RelayCommand<CalorieItem> DeleteItemCommand { get; set; }
        #endregion

        #region Totals

        private double _TotalDayCalories;
        public double TotalDayCalories {
            get {
                return _TotalDayCalories;
            }
            set {
                if (_TotalDayCalories != value) {
                    _TotalDayCalories = value;
                    RaisePropertyChanged("TotalDayCalories");
                }
            }
        }

        private int _TotalDayRemaining;
        public int TotalDayRemaining {
            get {
                return _TotalDayRemaining;
            }
            set {
                if (_TotalDayRemaining != value) {
                    _TotalDayRemaining = value;
                    RaisePropertyChanged("TotalDayRemaining");
                }
            }
        }

        private double _TotalWeekCalories;
        public double TotalWeekCalories {
            get {
                return _TotalWeekCalories;
            }
            set {
                if (_TotalWeekCalories != value) {
                    _TotalWeekCalories = value;
                    RaisePropertyChanged("TotalWeekCalories");
                }
            }
        }

        private int _TotalWeekRemaining;
        public int TotalWeekRemaining {
            get {
                return _TotalWeekRemaining;
            }
            set {
                if (_TotalWeekRemaining != value) {
                    _TotalWeekRemaining = value;
                    RaisePropertyChanged("TotalWeekRemaining");
                }
            }
        }

        private double _TotalMonthCalories;
        public double TotalMonthCalories {
            get {
                return _TotalMonthCalories;
            }
            set {
                if (_TotalMonthCalories != value) {
                    _TotalMonthCalories = value;
                    RaisePropertyChanged("TotalMonthCalories");
                }
            }
        }

        private double _TotalMonthRemaining;
        public double TotalMonthRemaining {
            get {
                return _TotalMonthRemaining;
            }
            set {
                if (_TotalMonthRemaining != value) {
                    _TotalMonthRemaining = value;
                    RaisePropertyChanged("TotalMonthRemaining");
                }
            }
        }

        #endregion

        private Visibility _ShowQuickView = Visibility.Collapsed;
        public Visibility ShowQuickView {
            get {
                return _ShowQuickView;
            }
            set {
                if (_ShowQuickView != value) {
                    _ShowQuickView = value;
                    RaisePropertyChanged("ShowQuickView");
                }
            }
        }


        /// <summary>
        /// Order matters: IsTrial and AppSettings are set before the database context and commands
        /// that use them. The item and count collections stay null until LoadData runs.
        /// </summary>
        public CalorieItemViewModel() {
            DetermineIsTrial();
            AppSettings = new AppSettings();
            CalorieItemDB = new CalorieItemDataContext(CalorieItemDataContext.DBConnectionString);
            CreateCommands();
        }

        private void CreateCommands() {
            
            AddCountCommand = new RelayCommand<CalorieItem>(
                i => UpdateCalorieItemCount(i, eUpdateAction.Add));
            RemoveCountCommand = new RelayCommand<CalorieItem>(
                i => UpdateCalorieItemCount(i, eUpdateAction.Subtract));

            // Runs only after the user confirms. It removes the item from the list and reverses
            // today's servings of that item one step at a time.
            DeleteItemCommand = new RelayCommand<CalorieItem>(i => {
                var result = MessageBox.Show("Are you sure you want to delete this item?", "Confirm to Delete", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK) {
                    if (CalorieItemModel.Contains(i)) {
                        CalorieItemModel.Remove(i);
                    }

                    var count = CalorieCountModel.FirstOrDefault(c => c.CalorieItemID == i.CalorieItemID);
                    if (count != null) {
                        // Number of servings logged today, rounded to the nearest whole number.
                        // Example: count 255 and item 85 give 3 Subtract calls, each of which
                        // saves and reloads totals.
                        var numToRemove = Convert.ToInt32(count.TotalCalories / i.TotalCalories);
                        for (int y = 0; y < numToRemove; y++) {
                            UpdateCalorieItemCount(i, eUpdateAction.Subtract);
                        }

                        CalorieCountModel.Remove(count);
                    }

                    // Only queues the delete. It reaches the database at the next SubmitChanges
                    // through SaveData.
                    CalorieItemDB.CalorieItems.DeleteOnSubmit(i);
                    LoadCounts();
                }
            });
        
        }

        /// <summary>
        /// Loads the lists only once. Later calls do nothing while IsDataLoaded is true, so the
        /// lists are not replaced under bound controls.
        /// </summary>
        public void LoadData() {
            if (!IsDataLoaded) {
                CalorieItemModel = new ObservableCollection<CalorieItem>(
                    CalorieItemDB.CalorieItems);

                CalorieCountModel = new ObservableCollection<CalorieCount>(
                    CalorieItemDB.CalorieCountItems
                        .Where(item => item.DateStamp.DayOfYear == DateTime.Now.DayOfYear
                        && item.DateStamp.Year == DateTime.Now.Year));

                LoadCounts();

                IsDataLoaded = true;
            }
        }

        public void LoadCounts() {
            // Does nothing while settings are invalid, so totals and the tile keep their previous
            // values.
            if (AppSettings.IsSettingsValid) {
                ShowNoItemsMessage = CalorieItemModel.Count == 0
                    ? Visibility.Visible : Visibility.Collapsed;

                var totalDayCalories = 0d;
                foreach (var count in CalorieCountModel) {
                    // Attaches each of today's counts to its item through CalorieCountDayView.
                    // UpdateCalorieItemCount uses that link to decide between changing a count and
                    // creating one.
                    var item = CalorieItemModel.FirstOrDefault(i => i.CalorieItemID == count.CalorieItemID);
                    if (item != null) {
                        item.CalorieCountDayView = count;
                    }

                    totalDayCalories += count.TotalCalories;
                }

                TotalDayCalories = totalDayCalories;

                // A week here is a seven-day block of the year, floor(DayOfYear / 7), not a
                // calendar week. Days 14 to 20 all fall in block 2. The sum is cast to double? so
                // an empty match gives null, which becomes 0.
                var totalCaloriesThisWeek = CalorieItemDB.CalorieCountItems.Where(i => Math.Floor(i.DateStamp.DayOfYear / 7.0) ==
                       Math.Floor(DateTime.Now.DayOfYear / 7.0) && i.DateStamp.Year == DateTime.Now.Year).Sum(p => (double?)p.TotalCalories) ?? 0;
                TotalWeekCalories = totalCaloriesThisWeek;

                // These sums query the database rather than the in-memory lists, so rows added or
                // changed since the last SubmitChanges are not counted yet.
                var totalCaloriesThisMonth = CalorieItemDB.CalorieCountItems.Where(i =>
                    i.DateStamp.Month == DateTime.Now.Month && i.DateStamp.Year == DateTime.Now.Year).Sum(p => (double?)p.TotalCalories) ?? 0;
                TotalMonthCalories = totalCaloriesThisMonth;

                // I need to calculate this before I calculate the totals remaining, as those depend on it.
                // Count number of days for this week and months.
                var totalDaysCountThisWeek = CalorieItemDB.CalorieCountItems.Where(i => Math.Floor(i.DateStamp.DayOfYear / 7.0) ==
                       Math.Floor(DateTime.Now.DayOfYear / 7.0) 
                       && i.DateStamp.Year == DateTime.Now.Year
                       && i.TotalCalories > 0
                       ).GroupBy(p => p.DateStamp.DayOfYear).Count();

                // Zero logged days is treated as one day, so the remaining week and month figures
                // still allow one day's energy.
                _WeekDaysCount = totalDaysCountThisWeek == 0 ? 1 : totalDaysCountThisWeek;

                var totalDaysCountThisMonth = CalorieItemDB.CalorieCountItems.Where(i =>
                    i.DateStamp.Month == DateTime.Now.Month
                    && i.DateStamp.Year == DateTime.Now.Year
                    && i.TotalCalories > 0
                    ).GroupBy(p => p.DateStamp.DayOfYear).Count();

                _MonthDaysCount = totalDaysCountThisMonth == 0 ? 1 : totalDaysCountThisMonth;

                CalculateCountsRemaining();
            }
        }

        /// <summary>
        /// Remaining energy equals the daily allowance times the number of logged days, minus what
        /// was eaten. Example: 2000 per day, 3 logged days this week and 5400 eaten give 600 for
        /// the week. Values are rounded to whole numbers.
        /// </summary>
        private void CalculateCountsRemaining() {
            TotalDayRemaining = Convert.ToInt32(AppSettings.AllowedEnergyInCal - TotalDayCalories);
            TotalMonthRemaining = Convert.ToInt32(AppSettings.AllowedEnergyInCal * _MonthDaysCount - TotalMonthCalories);
            TotalWeekRemaining = Convert.ToInt32(AppSettings.AllowedEnergyInCal * _WeekDaysCount - TotalWeekCalories);
            // Passes the number of today's counts with positive calories; the tile uses it to pick
            // an image.
            UpdateTileCount(CalorieCountModel.Count(i => i.TotalCalories > 0), TotalDayCalories, TotalDayRemaining);
        }

        /// <summary>
        /// Commits every pending insert, delete and change on the context. Any failure is shown in
        /// the error popup instead of being thrown.
        /// </summary>
        public void SaveData() {
            try {
                CalorieItemDB.SubmitChanges();
            } catch (Exception e) {
                HandleException(e);
            }
        }

        public void SetImageForSave(Stream stream) {
            ImageForSave = GetImageBytes(stream);
        }

        public void AddNewCalorieItem(double calories) {
            AddNewCalorieItem(ImageForSave, string.Empty, calories);
        }

        /// <summary>
        /// Returns without adding when CheckTrial refuses. The stored picture comes from
        /// ImageForSave, so that field must be filled first.
        /// </summary>
        private void AddNewCalorieItem(byte[] image, string url, double calories) {

            if(!CheckTrial()) { 
                return;   
            }

            // The encoded picture must stay under 8000 bytes. Larger pictures throw while a
            // debugger is attached and otherwise go to the error popup, and nothing is stored.
            if (ImageForSave.Length < 8000) {
                var calorieItem = new CalorieItem() {

                    TotalCalories = calories,
                    ItemImageUrl = url,
                    ItemImage = ImageForSave,
                };

                // The item is submitted before its CalorieItemID is read to create the first count
                // for today.
                CalorieItemModel.Add(calorieItem);
                CalorieItemDB.CalorieItems.InsertOnSubmit(calorieItem);
                SaveData();

                ImageForSave = null;
                var calorieCount = AddNewCountItem(calorieItem.CalorieItemID, calories, DateTime.Now);
                calorieItem.CalorieCountDayView = calorieCount;

                if (ItemAdded != null) {
                    ItemAdded(this, new EventArgs());
                }
            }
            else {
                if (Debugger.IsAttached) {
                    throw new Exception(string.Format("The image size is bigger than 8000 bytes ({0})",
                                                      ImageForSave.Length));
                }
                else {
                    HandleException(new Exception(string.Format("The image size is bigger than 8000 bytes ({0})",
                                                                ImageForSave.Length)));
                }
            }
        }

        /// <summary>
        /// The count is submitted before LoadCounts runs because the week and month totals are read
        /// from the database.
        /// </summary>
        private CalorieCount AddNewCountItem(int calorieItemID, double calories, DateTime dateStamp) {
            var calorieCount = new CalorieCount() {

                CalorieItemID = calorieItemID,
                TotalCalories = calories,
                DateStamp = dateStamp
            };

            CalorieCountModel.Add(calorieCount);
            CalorieItemDB.CalorieCountItems.InsertOnSubmit(calorieCount);
            SaveData();
            
            LoadCounts();
            return calorieCount;
        }

        private enum eUpdateAction { Add, Subtract };

        /// <summary>
        /// With no count for today, the first Add or Remove creates one holding a single serving,
        /// whichever action was asked.
        /// </summary>
        private void UpdateCalorieItemCount(CalorieItem item, eUpdateAction updateAction) {
            if (item.CalorieCountDayView != null) {
                switch (updateAction) {
                    case eUpdateAction.Add: {
                            // The bound is checked before the serving is added, so a total just
                            // below 9999 can end above it: 9990 + 85 gives 10075.
                            if (item.CalorieCountDayView.TotalCalories < 9999) {
                                item.CalorieCountDayView.TotalCalories += item.TotalCalories;
                                SaveData();
                                LoadCounts();
                            }

                            break;
                        }
                    case eUpdateAction.Subtract: {
                            // Likewise the test uses the value before subtraction: 50 - 85 leaves
                            // -35.
                            if (item.CalorieCountDayView.TotalCalories > 0) {
                                item.CalorieCountDayView.TotalCalories -= item.TotalCalories;
                                SaveData();
                                LoadCounts();
                            }

                            break;
                        }
                }
            } else {
                var count = AddNewCountItem(item.CalorieItemID, item.TotalCalories, DateTime.Now);
                item.CalorieCountDayView = count;
            }
        }

        /// <summary>
        /// Adjusts all three totals in memory only, without the database or remaining values.
        /// </summary>
        private void UpdateCalorieTotals(int calories) {
            TotalDayCalories += calories;
            TotalWeekCalories += calories;
            TotalMonthCalories += calories;
        }

        private void UpdateTileCount(int totalItemsForDay, double totalDayCalorie, double totalDayCalorieRemaining) {
            // Updates the first tile in ShellTile.ActiveTiles; First throws if there are no active
            // tiles.
            var tile = ShellTile.ActiveTiles.First();

            // show the remaining energy in kJ when the user has chosen kJ
            int remainingEnergy;
            // TotalDayRemaining is kept in calories, so it is converted with CALTOKJ and rounded
            // when kilojoules are chosen.
            if (App.ViewModel.AppSettings.UomEnergyKj) {
                remainingEnergy = Convert.ToInt32(Math.Round(TotalDayRemaining * AppSettings.CALTOKJ));
            }
            else {
                remainingEnergy = TotalDayRemaining;
            }

            Uri tileImage;
            // The front picture is chosen by today's item count. For 3 items the path is
            // ApplicationIcons//PinIconBackTile_3.png, and with none the plain background is used.
            if (totalItemsForDay > 0) {
                tileImage = new Uri(string.Format("ApplicationIcons//PinIconBackTile_{0}.png", totalItemsForDay), UriKind.Relative);
            } else {
                tileImage = new Uri("Background.png", UriKind.Relative);
            }

            var tileData = new StandardTileData() {
                BackgroundImage = tileImage,
                BackBackgroundImage = new Uri("Background.png", UriKind.Relative),
                BackContent = string.Format("{0} {1}", remainingEnergy, AppSettings.EnergyUom.ToLower())
            };

            tile.Update(tileData);

        }

        /// <summary>
        /// Shows the quick view and the allowance text when settings are valid, otherwise the
        /// message asking for settings.
        /// </summary>
        public void CheckEmptySettings() {
            if (AppSettings.IsSettingsValid) {
                ShowQuickView = Visibility.Visible;
                ShowNoSettingsMessage = Visibility.Collapsed;

                AllowedEnergyMessage = string.Format(Localization.AllowedEnergyMessage, AppSettings.AllowedEnergyDescription.ToLower());
            }
            else {
                ShowQuickView = Visibility.Collapsed;
                ShowNoSettingsMessage = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows the message and stack trace in a popup as wide as the screen. Double quotes become
        /// single quotes and each CRLF becomes the two characters backslash and n.
        /// </summary>
        public void HandleException(Exception e) {
            var popup = new Popup();
            var errorControl = new ErrorControl(popup);
            var message = e.Message + e.StackTrace;
            message = message.Replace('"', '\'');
            message = message.Replace("\r\n", "\\n");
            errorControl.ErrorMessage = message;

            errorControl.Width = Application.Current.Host.Content.ActualWidth;
            popup.Child = errorControl;
            popup.IsOpen = true;
        }

        /// <summary>
        /// Always allows the add for licensed users. In trial mode it blocks only when the count
        /// equals TRIALCOUNT exactly, and it then shows the buy-now popup.
        /// </summary>
        private bool CheckTrial() {
            if (!IsTrial) {
                return true;
            }
            else {
                if (CalorieItemModel.Count == TRIALCOUNT) {
                    TrialExpired();
                    return false;
                }
                else {
                    return true;
                }
            }
        }

        private void TrialExpired() {
            var popup = new Popup();
            var buyNowControl = new BuyNowControl(popup);
            buyNowControl.Width = Application.Current.Host.Content.ActualWidth;
            popup.Child = buyNowControl;
            popup.IsOpen = true;
        }

        /// <summary>
        /// Uses the marketplace license API to find out whether the app runs as a trial.
        /// </summary>
        private void DetermineIsTrial() {
            var license = new LicenseInformation();
            IsTrial = license.IsTrial();
        }

        /// <summary>
        /// Fills the list with sample pictures bundled with the app. Each GetByteFromImagePath call
        /// also stores the picture in ImageForSave, which AddNewCalorieItem then reads. The trial
        /// limit and size limit still apply to each add.
        /// </summary>
        public void LoadScreenCaptureData() {
            LoadData();

            // add items from the Images folder in this project
            AddNewCalorieItem(GetByteFromImagePath("Images\\apple.jpg"), "apple", 85);
            AddNewCalorieItem(GetByteFromImagePath("Images\\sandwhich.jpg"), "sandwhich", 70);
            AddNewCalorieItem(GetByteFromImagePath("Images\\beer.jpg"), "beer", 163);
            AddNewCalorieItem(GetByteFromImagePath("Images\\pizza.jpg"), "pizza", 370);
            AddNewCalorieItem(GetByteFromImagePath("Images\\coffee.jpg"), "coffee", 30);
            AddNewCalorieItem(GetByteFromImagePath("Images\\glassofwine.jpg"), "glassofwine", 85);
            AddNewCalorieItem(GetByteFromImagePath("Images\\chips.jpg"), "chips", 40);
            AddNewCalorieItem(GetByteFromImagePath("Images\\breakfast.jpg"), "breakfast", 25);
        }
        
        #region image get methods
        
        /// <summary>
        /// Decodes the JPEG to at most 180 by 180, re-encodes it at quality 30 with orientation 0,
        /// and returns the bytes. It also stores them in ImageForSave.
        /// </summary>
        private byte[] GetImageBytes(Stream stream) {

            using (var imageStream = new MemoryStream()) {
                var bmp = PictureDecoder.DecodeJpeg(stream, IMAGE_WIDTH, IMAGE_HEIGHT);
                bmp.SaveJpeg(imageStream, IMAGE_WIDTH, IMAGE_HEIGHT, 0, 30);
                ImageForSave = imageStream.ToArray();

                // This is the byte array our image is in.
                return imageStream.ToArray();
            }
        }

        /// <summary>
        /// Reads a file packaged with the application by relative path and passes its stream to the
        /// same reduction.
        /// </summary>
        private byte[] GetByteFromImagePath(string imagePath) {
            var uri = new Uri(imagePath, UriKind.Relative);
            var resource = Application.GetResourceStream(uri);

            return GetImageBytes(resource.Stream);
        }
        
        #endregion

    }
}
