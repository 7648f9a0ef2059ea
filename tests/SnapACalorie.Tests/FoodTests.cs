/*
 * Drives the app through the emulator's text commands and checks the screens it draws, the
 * messages, mail and store lines it prints, and the tile line under each screen. Most tests build
 * one command list with Steps from shared pieces (the settings steps, Phone.AddFood), run it on a
 * Phone, then pick screens by counting back from the end of Screens. Tests that must seed the
 * database, set a static or call the view model between the start and the commands use
 * InProcessPhone instead and split its output themselves. All of them share the isolated store, so
 * the store collection runs them one at a time.
 */
using System;
using System.Linq;
using System.Reflection;
using taldeTor.SnapACalorie.TableData;
using Xunit;

namespace SnapACalorie.Tests
{
    [Collection("store")]
    public class FoodTests
    {
        private static readonly string Photo = Phone.Photo();
        /// <summary>
        /// One food as the list draws it: its thumbnail, its energy, then the +, - and delete
        /// buttons; 250 is the energy these tests expect from Phone.AddFood when no energy is
        /// given.
        /// </summary>
        private const string Food250 = "[image 180x180]\n250\n(+)\n(-)\n(delete)\n";

        private static string[] Steps(params string[][] steps)
        {
            return steps.SelectMany(s => s).ToArray();
        }

        /// <summary>
        /// Settings first, then a swipe to panorama item 1, where the food list and its buttons
        /// are.
        /// </summary>
        private static readonly string[] SettingsThenFood = Steps(SettingsTests.Settings, new[] { "swipe 1" });

        [Fact]
        public void AddingFromTheCameraListsTheFoodAndUpdatesTotalsAndTile()
        {
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo), new[] { "swipe 0", "swipe 1", "tap btnAddNewItem" }));

            // The picked 400x300 photo shows before the save; afterwards the totals show 250 eaten
            // and 2009 = 2259 − 250 remaining, the same number the tile shows.
            Assert.Contains("[image 400x300]", phone.Screens[phone.Screens.Length - 5]);
            Assert.Contains("food\n" + Food250 + "(ADD)\n", phone.Screens[phone.Screens.Length - 4]);
            Assert.Contains("today eaten\n250\ntoday remaining\n2009\n", phone.Screens[phone.Screens.Length - 3]);
            Assert.Contains("tile: 2009 cal | ApplicationIcons//PinIconBackTile_1.png", phone.Screens[phone.Screens.Length - 3]);
            Assert.DoesNotContain("(ADD)", phone.Screens[phone.Screens.Length - 3]);
            Assert.Contains("(ADD)", phone.Screens[phone.Screens.Length - 2]);
            Assert.Contains("(CAMERA)", phone.LastScreen);
        }

        [Fact]
        public void FocusingOneEnergyBoxConvertsTheOthersValueAndBackToTheOriginal()
        {
            // Typing a box's name with no text only moves the focus to it. Each move converts the
            // value of the box left behind into the other unit: 100 calories show as 419 kJ, 500
            // kJ as 119 calories and 200 calories as 837 kJ. Going back to the untouched original
            // box gives back its own value.
            var phone = new Phone().Run(Steps(SettingsThenFood, new[] { "tap btnAddNewItem", "type tbCalories 100", "type tbKilojoules", "type tbCalories",
                "type tbKilojoules 500", "type tbCalories", "type tbCalories 200", "type tbKilojoules", "tap btnAddFromPictures", Photo, "tap btnSave" }));

            Assert.Contains("( ) Calories\n[tbCalories: 0]\n(o) Kilojoules\n[tbKilojoules: 419]\n", phone.Screens[phone.Screens.Length - 8]);
            Assert.Contains("(o) Calories\n[tbCalories: 100]\n( ) Kilojoules\n[tbKilojoules: 0]\n", phone.Screens[phone.Screens.Length - 7]);
            Assert.Contains("(o) Calories\n[tbCalories: 119]\n( ) Kilojoules\n[tbKilojoules: 0]\n", phone.Screens[phone.Screens.Length - 5]);
            Assert.Contains("( ) Calories\n[tbCalories: 0]\n(o) Kilojoules\n[tbKilojoules: 837]\n", phone.Screens[phone.Screens.Length - 3]);
            Assert.Contains("[image 180x180]\n200\n(+)", phone.LastScreen);
        }

        [Fact]
        public void TextInTheEnergyBoxesAsksForAValueAndADecimalIsSaved()
        {
            // abc in either box is not a number, so the save gives a Value required message,
            // answered by the ok line, instead of the error popup; 99.6 calories then save as 100,
            // and the tile shows 2159 = 2259 − 100.
            var phone = new Phone().Run(Steps(SettingsThenFood, new[] { "tap btnAddNewItem", "tap btnAddFromPictures", Photo, "type tbKilojoules abc", "type tbCalories",
                "type tbCalories abc", "type tbKilojoules abc", "tap btnSave", "ok", "type tbCalories 99.6", "tap btnSave" }));

            Assert.DoesNotContain("SUBMIT ERROR", phone.Output);
            Assert.Contains("[message] Value required: Please enter a value for Kilojoules or Calories. (ok)", phone.Output);
            Assert.Contains("[image 180x180]\n100\n(+)", phone.LastScreen);
            Assert.Contains("tile: 2159 cal", phone.LastScreen);
        }

        [Fact]
        public void AddingFromPicturesInKilojoulesStoresCalories()
        {
            // 1000 kJ are stored and listed as 239 calories.
            var phone = new Phone().Run(Steps(SettingsThenFood, new[] { "tap btnAddNewItem", "tap btnAddFromPictures", Photo, "type tbKilojoules 1000", "tap btnSave" }));

            Assert.Contains("[image 180x180]\n239\n(+)", phone.LastScreen);
        }

        [Fact]
        public void ACancelledCameraLeavesNoImageToSave()
        {
            // An empty answer to the photo chooser leaves no picture, so the app reports that an
            // image is required and the add page keeps showing [no image].
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(string.Empty)));

            Assert.Contains("[message] Image required: Please select an Image. (ok)", phone.Output);
            Assert.Contains("[no image]", phone.LastScreen);
        }

        [Fact]
        public void PortionsCountUpAndDown()
        {
            // tap + 1 presses the first button whose name or content is +. Two portions make 500
            // and leave 1759 = 2259 − 500 remaining; tap - 1 brings the food back to one portion
            // of 250.
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo), new[] { "tap + 1", "swipe 0", "swipe 1", "tap - 1" }));

            Assert.Contains("[image 180x180]\n500\n", phone.Screens[phone.Screens.Length - 4]);
            Assert.Contains("today remaining\n1759\n", phone.Screens[phone.Screens.Length - 3]);
            Assert.Contains(Food250, phone.LastScreen);
        }

        [Fact]
        public void CountsStopAt9999AndAtZero()
        {
            // A plus leaves the food at 9999, the two minuses bring it to 0, and with 0 eaten the
            // full 2259 remains.
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo, energy: "9999"), new[] { "tap + 1", "tap - 1", "tap - 1", "swipe 0" }));

            Assert.Contains("[image 180x180]\n9999\n", phone.Screens[phone.Screens.Length - 4]);
            Assert.Contains("[image 180x180]\n0\n", phone.Screens[phone.Screens.Length - 2]);
            Assert.Contains("today eaten\n0\ntoday remaining\n2259\n", phone.LastScreen);
        }

        [Fact]
        public void DeletingAsksFirstThenRemovesTheFoodAndItsPortionsForGood()
        {
            // The cancel and ok lines answer the confirmation. Only after ok is the food gone, and
            // with nothing eaten the tile goes back to 2259 cal on Background.png.
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo), new[] { "tap + 1", "tap delete 1", "cancel", "tap delete 1", "ok", "swipe 0" }));

            Assert.Contains("[message] Confirm to Delete: Are you sure you want to delete this item? (ok/cancel)", phone.Output);
            Assert.Contains("[image 180x180]\n500\n", phone.Screens[phone.Screens.Length - 3]);
            Assert.DoesNotContain("[image", phone.Screens[phone.Screens.Length - 2]);
            Assert.Contains("today eaten\n0\ntoday remaining\n2259\n", phone.LastScreen);
            Assert.Contains("tile: 2259 cal | Background.png", phone.LastScreen);

            // A second Run starts the app again on the same store; the deleted food must not come
            // back.
            Assert.DoesNotContain("[image", phone.Run("swipe 1").LastScreen);
        }

        [Fact]
        public void FoodsCountsTotalsAndTileAreKeptForTheNextStart()
        {
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo), new[] { "tap + 1" }));

            // Starting again keeps the foods, counts, totals and tile; Screens[0] is the first
            // screen drawn by this second run.
            phone.Run("swipe 1");

            Assert.Contains("today eaten\n500\ntoday remaining\n1759\n", phone.Screens[0]);
            Assert.Contains("[image 180x180]\n500\n(+)", phone.LastScreen);
            Assert.Contains("tile: 1759 cal | ApplicationIcons//PinIconBackTile_1.png", phone.LastScreen);
        }

        [Fact]
        public void WeekAndMonthTotalsCountTheDaysWithFood()
        {
            var phone = new InProcessPhone();
            var now = DateTime.Now;
            // Three days of totals: yesterday, 8 days back and 40 days back. Under the
            // floor(DayOfYear / 7) rule below, 8 days back always falls in an earlier block or
            // year, and 40 days back always in an earlier month. So only yesterday can count, and
            // only when it shares today's block or month.
            var seeded = new[] { (now.AddDays(-1), 1000d), (now.AddDays(-8), 500d), (now.AddDays(-40), 300d) };
            using (var database = new CalorieItemDataContext(CalorieItemDataContext.DBConnectionString))
            {
                // The database is made and filled before the app starts, which needs the
                // in-process phone; its constructor has already emptied the store.
                database.CreateDatabase();
                foreach (var (day, calories) in seeded)
                {
                    database.CalorieCountItems.InsertOnSubmit(new CalorieCount { CalorieItemID = 1, TotalCalories = calories, DateStamp = day });
                }
                database.SubmitChanges();
            }

            var output = phone.Run(null, SettingsTests.Settings);

            // A week is the block floor(DayOfYear / 7) of the same year: days 7 to 13 make block
            // 1, so day 13 and day 14 fall in different weeks.
            var week = seeded.Where(s => Math.Floor(s.Item1.DayOfYear / 7.0) == Math.Floor(now.DayOfYear / 7.0) && s.Item1.Year == now.Year).ToList();
            var month = seeded.Where(s => s.Item1.Month == now.Month && s.Item1.Year == now.Year).ToList();
            // Remaining is 2259.072 a day, times the days with food (at least 1), minus what was
            // eaten: a week with yesterday's 1000 gives 2259.072 − 1000 → 1259, an empty one 2259.
            Func<int, double, int> remaining = (days, eaten) => Convert.ToInt32(2259.072 * Math.Max(days, 1) - eaten);
            Assert.Contains(string.Format("week eaten\n{0}\nweek remaining\n{1}\nmonth eaten\n{2}\nmonth remaining\n{3}\n",
                week.Sum(s => s.Item2), remaining(week.Count, week.Sum(s => s.Item2)),
                month.Sum(s => s.Item2), remaining(month.Count, month.Sum(s => s.Item2))), output);
        }

        [Fact]
        public void TheTrialStopsAtSixFoodsWithBuyNowAndContinueTrial()
        {
            // Six foods fill the trial, and the seventh AddFood brings up the buy popup instead.
            // BUY NOW opens the app's store page and CONTINUE TRIAL closes the popup, with still
            // six foods listed.
            var sixFoods = Enumerable.Range(0, 6).SelectMany(i => Phone.AddFood(Photo)).ToArray();
            var phone = new Phone().Run(Steps(SettingsThenFood, sixFoods, Phone.AddFood(Photo), new[] { "tap btnBuyNow" }, Phone.AddFood(Photo), new[] { "tap btnContinueTrial" }));

            var popup = phone.Screens[phone.Screens.Length - 7];
            Assert.Contains("(BUY NOW)\n(CONTINUE TRIAL)\n", popup);
            // Splitting on the thumbnail text gives one piece more than it occurs, so Length − 1
            // counts the foods.
            Assert.Equal(6, popup.Split("[image 180x180]").Length - 1);
            Assert.Contains("[store] page of this app", popup);
            Assert.DoesNotContain("(BUY NOW)", phone.Screens[phone.Screens.Length - 6]);
            Assert.Contains("(BUY NOW)", phone.Screens[phone.Screens.Length - 2]);
            Assert.DoesNotContain("(BUY NOW)", phone.LastScreen);
            Assert.Equal(6, phone.LastScreen.Split("[image 180x180]").Length - 1);
        }

        [Fact]
        public void APaidAppAddsASeventhFood()
        {
            var phone = new InProcessPhone();
            // Sets the non-public static PaidForTests of LicenseInformation as loaded in this
            // phone's own context, before Run, so the app that starts there reads as paid.
            phone.Type("Microsoft.Phone", "Microsoft.Phone.Marketplace.LicenseInformation")
                .GetField("PaidForTests", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

            var output = phone.Run(null, Steps(new[] { "swipe 1" }, Enumerable.Range(0, 7).SelectMany(i => Phone.AddFood(Photo)).ToArray()));

            // Draw prints --- before each screen, so the last piece of the output is the final
            // screen.
            var last = output.Split("---\n").Last();
            Assert.Equal(7, last.Split("[image 180x180]").Length - 1);
            Assert.DoesNotContain("(BUY NOW)", output);
        }

        [Fact]
        public void ScreenCaptureDataAddsTheSampleFoodsUpToTheTrial()
        {
            var phone = new InProcessPhone();

            // LoadScreenCaptureData is called on the view model after the start and before the
            // swipe; it adds sample foods only up to the trial's six, one of them at 85, and the
            // buy popup shows.
            var output = phone.Run(() => phone.ViewModel.GetType().GetMethod("LoadScreenCaptureData").Invoke(phone.ViewModel, null), "swipe 1");

            var last = output.Split("---\n").Last();
            Assert.Equal(6, last.Split("[image 180x180]").Length - 1);
            Assert.Contains("[image 180x180]\n85\n", last);
            Assert.Contains("(BUY NOW)\n(CONTINUE TRIAL)\n", last);
        }

        [Fact]
        public void FeedbackRatingAndErrorReportsOpenMailAndTheStore()
        {
            // With noise the photo is expected to go over the 8000-byte limit named in the error
            // mail. The error popup replaces the list, SUBMIT ERROR writes that mail, and feedback
            // and rate then write a feedback mail and open the store review.
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Phone.Photo(noise: true)), new[] { "tap btnSubmitFeedback", "tap btnClose", "swipe 2", "tap btnFeedback", "tap btnRate" }));

            Assert.DoesNotContain("[image 180x180]", phone.Screens[phone.Screens.Length - 5]);
            Assert.Contains("(SUBMIT ERROR)\n(CLOSE)\n", phone.Screens[phone.Screens.Length - 5]);
            Assert.Contains("[mail] to: Support Team <support@support.example>\n[mail] subject: Error: Snap a Calorie\n"
                + "[mail] body: We encountered the following error (1.2): The image size is bigger than 8000 bytes", phone.Output);
            Assert.Contains("[mail] to: App Support <support@calorieapp.example>\n[mail] subject: Feedback: Snap a Calorie\n", phone.Output);
            Assert.Contains("[store] review of this app", phone.Output);
        }

        [Fact]
        public void KilojoulesShowInTheListTotalsAndTile()
        {
            var phone = new Phone().Run(Steps(SettingsThenFood, Phone.AddFood(Photo)));

            // A second run switches the unit to kJ (the radio button whose content is kJ) and
            // saves; the same food then shows 1047, and the totals and tile are given in kJ.
            phone.Run("tap btnGoToSettings", "check kJ", "tap btnSave", "swipe 1");

            Assert.Contains("today eaten\n1047\ntoday remaining\n8411\n", phone.Screens[phone.Screens.Length - 2]);
            Assert.Contains("[image 180x180]\n1047\n", phone.LastScreen);
            Assert.Contains("tile: 8411 kj | ApplicationIcons//PinIconBackTile_1.png", phone.LastScreen);
        }
    }
}
