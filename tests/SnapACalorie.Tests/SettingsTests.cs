/*
 * Checks the settings page and the AppSettings model that turns weight, height, age, sex, activity
 * and goal into a daily energy allowance. Some tests drive the emulator through Phone with the
 * Settings commands and read the drawn screens. Others set AppSettings properties directly and
 * check AllowedEnergyInCal, BMIMessage and the unit conversions. The expected figures rest on one
 * person: 180 lb, 5.9 ft and 30 years, or 82 kg and 1.80 m in metric.
 */
using System.Globalization;
using taldeTor.SnapACalorie.ViewModels;
using Xunit;

namespace SnapACalorie.Tests
{
    /// <summary>
    /// In the "store" collection, so xUnit runs these tests one at a time with the other store
    /// tests; the BMI test below relies on values one AppSettings sets being read elsewhere.
    /// </summary>
    [Collection("store")]
    public class SettingsTests
    {
        /// <summary>
        /// Enters the reference person in the default pound and foot units and saves. Sex and
        /// activity stay at their defaults, male and 1.2, which give 2259 cal.
        /// </summary>
        public static readonly string[] Settings = { "tap btnGoToSettings", "type tbMyWeight 180", "type tbMyHeight 5.9", "type tbMyAge 30", "tap btnSave" };

        [Fact]
        public void SavedSettingsShowTheQuickViewAndTheTile()
        {
            var phone = new Phone().Run(Settings);

            // The split is 55, 25 and 20 percent of 2259 (1242.45, 564.75 and 451.8), rounded. The
            // BMI of 25.2 matches 703 × 180 / 70.8², with 5.9 ft taken as 70.8 in.
            Assert.Contains("You are allowed 2259 cal per day!\nYour BMI: 25.2\ncarbs\n1242 cal\nfat\n565 cal\nprotein\n452 cal\n", phone.LastScreen);
            // With nothing eaten, each eaten figure is 0 and each remaining figure equals the
            // daily allowance.
            Assert.Contains("today remaining\n2259\nweek eaten\n0\nweek remaining\n2259\nmonth eaten\n0\nmonth remaining\n2259\n", phone.LastScreen);
            Assert.Contains("tile: 2259 cal | Background.png", phone.LastScreen);
        }

        [Fact]
        public void SettingsAreKeptForTheNextStart()
        {
            var phone = new Phone().Run(Settings);

            // Starts a second emulator on the same Store folder, so the allowance can only come
            // from what the first run saved under XDG_DATA_HOME.
            var again = phone.Run();

            Assert.Contains("You are allowed 2259 cal per day!\nYour BMI: 25.2\n", again.LastScreen);
            Assert.Contains("tile: 2259 cal | Background.png", again.LastScreen);
        }

        [Fact]
        public void FemaleMetricFiveDaysLoseInKilojoulesConvertAndFollowTheFormula()
        {
            var phone = new Phone().Run(Settings);

            // Switching to kg/m converts the saved 180 lb and 5.9 ft; "5 days" is the 1.55 factor
            // that tbHoursPerWeek then shows.
            phone.Run("tap btnGoToSettings", "check female", "check kg/m", "check 5 days", "check lose", "check kJ", "tap btnSave");

            // The screen before the last is the settings page as drawn just before btnSave returns
            // to the main page.
            var settings = phone.Screens[phone.Screens.Length - 2];
            Assert.Contains("[tbMyWeight: 82]\nHeight (ft)\n[tbMyHeight: 1.80]", settings);
            // 8437 kJ is 0.8 × 1.55 × 1625.2 = 2015.248 cal times 4.1868; the tile is expected to
            // show one less, 8436.
            Assert.Contains("[tbHoursPerWeek: 1.55]\nTotal energy\n8437 kj\n", settings);
            Assert.Contains("You are allowed 8437 kj per day!\nYour BMI: 25.3\n", phone.LastScreen);
            Assert.Contains("tile: 8436 kj | Background.png", phone.LastScreen);
        }

        [Fact]
        public void OutOfRangeEntriesFallBackToEachBoxsDefault()
        {
            // Weight 1000, height 12 and age 150 are out of range and fall back to 0, and hours 3
            // falls back to 1.2. A non-number age and a zero weight also end at 0.
            var phone = new Phone().Run("tap btnGoToSettings", "type tbMyWeight 1000", "type tbMyHeight 12", "type tbMyAge 150",
                "type tbHoursPerWeek 3", "type tbMyAge x", "type tbMyWeight 0", "tap btnSave");

            var settings = phone.Screens[phone.Screens.Length - 2];
            Assert.Contains("[tbMyWeight: 0]\nHeight (ft)\n[tbMyHeight: 0.00]\nAge\n[tbMyAge: 0]\nHours per week\n[tbHoursPerWeek: 1.2]\n", settings);
            // Save still returns to the main page, but with invalid settings it keeps asking for
            // them instead of showing an allowance.
            Assert.Contains("(APPLICATION SETTINGS)", phone.LastScreen);
            Assert.DoesNotContain("You are allowed", phone.LastScreen);
        }

        /// <summary>
        /// Builds one 30-year-old person. Units are set before weight and height because changing
        /// UomWeightLbs converts the values already held.
        /// </summary>
        private static AppSettings Person(bool lbs, string weight, string height, bool female, string factor, bool lose, bool gain)
        {
            var settings = new AppSettings();
            settings.UomWeightLbs = lbs;
            settings.UomWeightKgs = !lbs;
            settings.MyWeight = weight;
            settings.MyHeight = height;
            settings.MyAge = "30";
            settings.SexFemale = female;
            settings.MyActivityFactor = factor;
            settings.GoalLose = lose;
            settings.GoalGain = gain;
            return settings;
        }

        /// <summary>
        /// Each expected value is the activity factor times a base figure, scaled by 0.8 for lose
        /// and 1.2 for gain: 1.2 × 1882.56, 0.8 × 1.55 × 1629.76, 1.2 × 1.9 × 1885.4 and 1.375 ×
        /// 1625.2.
        /// </summary>
        [Theory]
        [InlineData(true, "180", "5.9", false, "1.2", false, false, 2259.072)]
        [InlineData(true, "180", "5.9", true, "1.55", true, false, 2020.9024)]
        [InlineData(false, "82", "1.80", false, "1.9", false, true, 4298.712)]
        [InlineData(false, "82", "1.80", true, "1.375", false, false, 2234.65)]
        public void AllowedEnergyInCalFollowsEachFormulaGoalAndActivityFactor(bool lbs, string weight, string height, bool female, string factor, bool lose, bool gain, double expected)
        {
            Assert.Equal(expected, Person(lbs, weight, height, female, factor, lose, gain).AllowedEnergyInCal, 6);
        }

        [Fact]
        public void TheActivityFactorReadsAlikeInACommaCultureAndFallsBackTo1Point2()
        {
            var culture = CultureInfo.CurrentCulture;
            // In de-DE the comma is the decimal separator, so "5,9" must read as 5.9 ft while the
            // factor "1.375" must still read as 1.375.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 1.375 × 1882.56 = 2588.52, the same base as the first formula row.
                Assert.Equal(2588.52, Person(true, "180", "5,9", false, "1.375", false, false).AllowedEnergyInCal, 6);
                // An empty factor falls back to 1.2, giving 2259.072.
                Assert.Equal(2259.072, Person(true, "180", "5,9", false, "", false, false).AllowedEnergyInCal, 6);
            }
            finally
            {
                // Restores the culture even when an assertion fails, so later tests parse in their
                // own culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheCheckedExerciseSetsTheFactorWhenTheOtherIsUncheckedAfterIt()
        {
            var settings = new AppSettings();
            settings.Exercise3 = false;
            settings.Exercise0 = true;

            // Exercise3 is checked before Exercise0 is unchecked, and the later uncheck must not
            // clear the factor the check set.
            settings.Exercise3 = true;
            settings.Exercise0 = false;

            Assert.Equal("1.375", settings.MyActivityFactor);
        }

        [Fact]
        public void WeightAndHeightConvertBetweenPoundsAndKilograms()
        {
            var settings = Person(true, "180", "5.9", false, "1.2", false, false);

            // 82 kg and 1.80 m are 180 lb and 5.9 ft rounded to whole kilograms and to two
            // decimals of metres.
            settings.UomWeightLbs = false;
            Assert.Equal(("82", "1.80"), (settings.MyWeight, settings.MyHeight));

            // Setting the same unit again must not convert a second time.
            settings.UomWeightLbs = false;
            Assert.Equal(("82", "1.80"), (settings.MyWeight, settings.MyHeight));

            // Converting back starts from the rounded 82 kg and 1.80 m, so it gives 181 lb and
            // 5.91 ft, not the original 180 and 5.9.
            settings.UomWeightLbs = true;
            Assert.Equal(("181", "5.91"), (settings.MyWeight, settings.MyHeight));
        }

        [Fact]
        public void BmiIsComputedInEitherUnit()
        {
            // The model is never given these settings, so its BMI comes from what each AppSettings
            // stores: 703 × 180 / 70.8² ≈ 25.24 and 82 / 1.80² ≈ 25.31.
            var model = new CalorieItemViewModel();

            Person(true, "180", "5.9", false, "1.2", false, false);
            Assert.Equal("Your BMI: 25.2", model.BMIMessage);

            Person(false, "82", "1.80", false, "1.2", false, false);
            Assert.Equal("Your BMI: 25.3", model.BMIMessage);
        }

        [Fact]
        public void SettingsAreValidOnceAnAgeIsGiven()
        {
            var settings = new AppSettings();

            // Age 0 is the age box's fallback value, so it leaves the settings incomplete.
            settings.MyAge = "0";
            Assert.False(settings.IsSettingsValid);

            settings.MyAge = "30";
            Assert.True(settings.IsSettingsValid);
        }
    }
}
