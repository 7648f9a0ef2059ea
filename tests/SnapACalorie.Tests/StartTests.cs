/*
 * Drives the emulator from launch through the main page, the settings page, the food and about
 * items and the error popup, checking the drawn screens and the exit code. Each test starts a new
 * Phone with its own data folder. The last test uses InProcessPhone instead and reaches the app
 * object by reflection to navigate.
 */
using System;
using System.IO;
using Xunit;

namespace SnapACalorie.Tests
{
    [Collection("store")]
    public class StartTests
    {
        [Fact]
        public void StartsOnTheMainPageAskingForSettingsAndEndsCleanly()
        {
            // With no commands, the emulator draws its first screen and exits once its input is
            // closed.
            var phone = new Phone().Run();

            Assert.Equal(0, phone.ExitCode);
            Assert.Contains("Tap on the settings button to calculate your daily calorie threshold.\n(APPLICATION SETTINGS)\n", phone.LastScreen);
        }

        [Fact]
        public void SettingsPageOpensAppliesItsLostFocusRuleAndGoesBack()
        {
            // Age 150 is out of range; typing into tbMyWeight afterwards moves focus away from
            // tbMyAge, and that is when the age resets to 0.
            var phone = new Phone().Run("tap btnGoToSettings", "type tbMyAge 150", "type tbMyWeight 180", "back");

            var settings = phone.Screens[1];
            foreach (var box in new[] { "[tbMyWeight:", "[tbMyHeight:", "[tbMyAge:", "[tbHoursPerWeek:", "(SAVE)" }) Assert.Contains(box, settings);
            // Screens[3] is drawn after the third command, so weight shows as typed and age as
            // reset.
            Assert.Contains("[tbMyWeight: 180]", phone.Screens[3]);
            Assert.Contains("[tbMyAge: 0]", phone.Screens[3]);
            Assert.Contains("(APPLICATION SETTINGS)", phone.LastScreen);
        }

        [Fact]
        public void FoodItemShowsTheAddButtonAndTheAddPageAsksForAValueOpensNutritionAndReturns()
        {
            // Saving with both energy boxes at 0 raises the value-required message. "ok" closes it
            // before the nutrition page is opened and left.
            var phone = new Phone().Run("swipe 1", "tap btnAddNewItem", "tap btnSave", "ok", "tap btnNutrition", "tap btnBack", "tap btnCancel");

            Assert.Contains("food\nAdd those delicious items!\n(ADD)\n", phone.Screens[1]);
            Assert.Contains("[tbCalories: 0]", phone.Screens[2]);
            Assert.Contains("[tbKilojoules: 0]", phone.Screens[2]);
            Assert.Contains("[message] Value required: Please enter a value for Kilojoules or Calories. (ok)", phone.Screens[2]);
            Assert.Contains("[web: http://nutrition.example/]", phone.Screens[4]);
            Assert.Contains("[tbCalories: 0]", phone.Screens[5]);
            Assert.Contains("food\nAdd those delicious items!", phone.LastScreen);
        }

        [Fact]
        public void AboutItemShowsVersionFeedbackAndRating()
        {
            var phone = new Phone().Run("swipe 2");

            Assert.Contains("ABOUT\n1.2\n", phone.LastScreen);
            Assert.Contains("(SEND FEEDBACK)", phone.LastScreen);
            Assert.Contains("(RATE THIS APP)", phone.LastScreen);
        }

        [Fact]
        public void AnExceptionInAHandlerOpensTheErrorPopupAndTheAppGoesOn()
        {
            // Path.GetTempFileName gives an empty file, which is not a JPEG, so using it as the
            // photo makes the page's handler throw.
            var phone = new Phone().Run("swipe 1", "tap btnAddNewItem", "tap bnAddFromCamera", Path.GetTempFileName(), "tap btnClose", "tap btnCancel");

            // The error popup is drawn below the add page's buttons, which stay on screen.
            Assert.Contains("(SAVE)\n(CANCEL)\n(NUTRITION)\nSUBMIT ERROR\n(SUBMIT ERROR)\n(CLOSE)\n", phone.Screens[3]);
            Assert.DoesNotContain("(CLOSE)", phone.Screens[4]);
            Assert.Contains("food", phone.LastScreen);
            // Exit code 0 shows the exception was caught and did not end the process.
            Assert.Equal(0, phone.ExitCode);
        }

        [Fact]
        public void APageThatDoesNotExistReachesNavigationFailedAndTheErrorPopup()
        {
            var phone = new InProcessPhone();

            var output = phone.Run(() =>
            {
                // RootFrame and Navigate are looked up by name on the app object at run time.
                var frame = phone.App.GetType().GetProperty("RootFrame").GetValue(phone.App);
                // Missing.xaml is not a page of the app, so navigation fails and the failure ends
                // in the error popup over the main page.
                frame.GetType().GetMethod("Navigate").Invoke(frame, new object[] { new Uri("/Views/Missing.xaml", UriKind.Relative) });
            });

            Assert.Contains("(APPLICATION SETTINGS)\nSUBMIT ERROR\n(SUBMIT ERROR)\n(CLOSE)\n", output);
        }
    }
}
