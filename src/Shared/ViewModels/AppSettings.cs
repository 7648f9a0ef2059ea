using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Data;

namespace taldeTor.SnapACalorie.ViewModels
{
    /// <summary>
    /// One-way converter from stored calorie values to the display unit. With UomEnergyKj set, 500
    /// becomes Math.Round(500 * 4.1868) = 2093, returned as an int. Otherwise the value is only
    /// rounded and returned as a double.
    /// </summary>
    public class EnergyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A zero value short-circuits before the settings are read and is returned as 0 in
            // either unit.
            if (System.Convert.ToInt32(value) != 0 && App.ViewModel.AppSettings.UomEnergyKj)
            {
                return System.Convert.ToInt32(Math.Round(System.Convert.ToDouble(value) * AppSettings.CALTOKJ));
            }
            else
            {
                // Math.Round rounds halves to even, so 2.5 shows as 2.
                return Math.Round(System.Convert.ToDouble(value));
            }
        }

        public object ConvertBack(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; a binding that writes back throws here.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Energy-allowance settings, each stored in IsolatedStorageSettings under its NAME_ key.
    /// Setters write the value, raise notifications and save only when the stored value actually
    /// changed.
    /// </summary>
    public class AppSettings : GalaSoft.MvvmLight.ViewModelBase
    {
        #region FIELDS
        const string NAME_UOM_ENERGY_KJ = "UOM_ENERGY_KJ";
        const string NAME_UOM_ENERGY_CAL = "UOM_ENERGY_CAL";
        const string NAME_UOM_WEIGHT_LBS = "UOM_WEIGHT_LBS";
        const string NAME_UOM_WEIGHT_KG  = "UOM_WEIGHT_KG";
        const string NAME_WEIGHT         = "WEIGHT"; // lbs or kgs
        const string NAME_HEIGHT         = "HEIGHT"; // ft or metres
        const string NAME_ACTIVITYFACTOR = "ACTIVITY";
        const string NAME_SEX_MALE       = "SEX_MALE";
        const string NAME_SEX_FEMALE     = "SEX_FEMALE";
        const string NAME_EXERCISE0      = "EXERCISE0";
        const string NAME_EXERCISE3      = "EXERCISE3";
        const string NAME_EXERCISE5      = "EXERCISE5";
        const string NAME_EXERCISE7      = "EXERCISE7";
        const string NAME_EXERCISE14     = "EXERCISE14";
        const string NAME_AGE            = "AGE";
        const string NAME_GOALMAINTAIN   = "GOALMAINTAIN";
        const string NAME_GOALLOSE       = "GOALLOSE";
        const string NAME_GOALGAIN       = "GOALGAIN";

        const bool DEFAULT_UOM_ENERGY_KJ  = false;
        const bool DEFAULT_UOM_ENERGY_CAL = true;
        const bool DEFAULT_UOM_WEIGHT_LBS = true;
        const bool DEFAULT_UOM_WEIGHT_KG  = false;
        /// <summary>
        /// Weight and height are strings in the current weight unit: lbs and ft by default, kg and
        /// m once UomWeightLbs is cleared.
        /// </summary>
        const string DEFAULT_WEIGHT        = "0";  // lbs
        const string DEFAULT_HEIGHT        = "0.00"; // ft
        const string DEFAULT_ACTIVITYFACTOR = "1.2";
        const bool DEFAULT_SEX_MALE       = true;
        const bool DEFAULT_SEX_FEMALE     = false;
        const bool DEFAULT_EXERCISE0      = true;
        const bool DEFAULT_EXERCISE3      = false;
        const bool DEFAULT_EXERCISE5      = false;
        const bool DEFAULT_EXERCISE7      = false;
        const bool DEFAULT_EXERCISE14     = false;
        const string DEFAULT_AGE         = "0";
        const bool DEFAULT_GOALMAINTAIN = true;
        const bool DEFAULT_GOALLOSE       = false;
        const bool DEFAULT_GOALGAIN       = false;

        /// <summary>
        /// CALTOKJ and KJTOCAL are reciprocals, as are LBSTOKG and KGTOLBS, and FTTOMT and MTOFT.
        /// </summary>
        public const double CALTOKJ      = 4.1868;
        public const double KJTOCAL      = 0.238845896628;
        public const double LBSTOKG      = 0.453592370;
        public const double KGTOLBS      = 2.204622620;
        public const double CMTOIN       = 0.3937;
        public const double FTTOIN       = 12;
        public const double FTTOMT       = 0.3048;
        public const double MTOFT        = 3.2808399;







        /// <summary>
        /// Stays null in design mode, which is why several getters return a fixed value before
        /// reading it.
        /// </summary>
        IsolatedStorageSettings _Settings;
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Checks if there is no default settings in the IsolatedStorageSettings class
        /// </summary>
        public bool IsSettingsValid
        {
            get
            {
                // Only age is checked. Any age text other than "0", including unparseable text,
                // counts as valid.
                return this.MyAge != "0";
            }
        }

        /// <summary>
        /// UomEnergyKj and UomEnergyCal are stored separately. AllowedEnergy and EnergyUom read
        /// only UomEnergyCal, while EnergyConverter reads UomEnergyKj.
        /// </summary>
        public bool UomEnergyKj
        {
            get
            {
                if (this.IsInDesignMode) return false;
                return this.GetValueOrDefault<bool>(NAME_UOM_ENERGY_KJ, DEFAULT_UOM_ENERGY_KJ);
            }
            set
            {
                if (AddOrUpdateValue(NAME_UOM_ENERGY_KJ, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    RaisePropertyChanged("EnergyUom");
                    Save();
                }
            }
        }

        public bool UomEnergyCal
        {
            get { return this.GetValueOrDefault<bool>(NAME_UOM_ENERGY_CAL, DEFAULT_UOM_ENERGY_CAL); }
            set
            {
                if (AddOrUpdateValue(NAME_UOM_ENERGY_CAL, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    RaisePropertyChanged("EnergyUom");
                    Save();
                }
            }
        }
        public bool UomWeightLbs
        {
            get { return this.GetValueOrDefault<bool>(NAME_UOM_WEIGHT_LBS, DEFAULT_UOM_WEIGHT_LBS); }
            set
            {
                // The new unit flag is stored before the conversion below, so the AllowedEnergy
                // notifications raised by the MyWeight and MyHeight setters already see the new
                // unit.
                if (AddOrUpdateValue(NAME_UOM_WEIGHT_LBS, value))
                {
                    // Convert weight/height values

                    double weight = 0;
                    // Unparseable text leaves 0, which is written back as "0" and "0.00".
                    double.TryParse(MyWeight, out weight);
                    double height = 0;
                    double.TryParse(MyHeight, out height);
                    // Our default is LBS and so weight and heights are in lbs and ft respectively.
                    // The UI will inform the user of this value is lbs or kgs based on the value of this uom
                    // and so for the conversion, we just need to know whether its currently from
                    // kgs to lbs or from lbs to kgs
                    if (value)
                    {
                        // weight from kg to lb
                        // height from m to ft
                        MyWeight = (weight * KGTOLBS).ToString("#0");
                        // Example: 82 kg * 2.20462262 = 180.8, stored as "181", and 1.83 m *
                        // 3.2808399 = 6.0039, stored as "6.00". Weight keeps whole units only, so
                        // 180 lb converted to "82" kg and back gives 181.
                        MyHeight = (height * MTOFT).ToString("#0.00");
                    }
                    else
                    {
                        // weight from lbs to kg
                        // height from ft to m
                        MyWeight = (weight * LBSTOKG).ToString("#0");
                        // Example: 6.00 ft / 3.2808399 = 1.8288, stored as "1.83", and 180 lb *
                        // 0.45359237 = 81.6, stored as "82".
                        MyHeight = (height / MTOFT).ToString("#0.00");
                    }

                    RaisePropertyChanged("WeightUom");
                    RaisePropertyChanged("HeightUom");

                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public bool UomWeightKgs
        {
            get { return this.GetValueOrDefault<bool>(NAME_UOM_WEIGHT_KG, DEFAULT_UOM_WEIGHT_KG); }
            set
            {
                // Only AllowedEnergy is refreshed here; weight and height values are converted by
                // the UomWeightLbs setter.
                if (AddOrUpdateValue(NAME_UOM_WEIGHT_KG, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        /// <summary>
        /// Kg or lbs based on values from UomWeligtKgs and UomWeightLbs
        /// </summary>
        public string MyWeight
        {
            get { return this.GetValueOrDefault<string>(NAME_WEIGHT, DEFAULT_WEIGHT); }
            set
            {
                if (AddOrUpdateValue(NAME_WEIGHT, value))
                {
                    RaisePropertyChanged("MyWeight");
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        /// <summary>
        /// m or ft based on values from UomWeightLbs
        /// </summary>
        public string MyHeight
        {
            get { return this.GetValueOrDefault<string>(NAME_HEIGHT, DEFAULT_HEIGHT); }
            set
            {
                if (AddOrUpdateValue(NAME_HEIGHT, value))
                {
                    RaisePropertyChanged("MyHeight");
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public string MyAge
        {
            get { return this.GetValueOrDefault<string>(NAME_AGE, DEFAULT_AGE); }
            set
            {
                if (AddOrUpdateValue(NAME_AGE, value))
                {
                    RaisePropertyChanged("MyAge");
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public string MyActivityFactor
        {
            get { return this.GetValueOrDefault<string>(NAME_ACTIVITYFACTOR, DEFAULT_ACTIVITYFACTOR); }
            set
            {
                if (AddOrUpdateValue(NAME_ACTIVITYFACTOR, value))
                {
                    RaisePropertyChanged("MyActivityFactor");
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public string AllowedEnergyDescription
        {
            get
            {
                string format = "{0} {1}";

                // AllowedEnergy is already rounded, and "####0" prints it without decimals, for
                // example "2277 cal".
                return string.Format(format, AllowedEnergy.ToString("####0"), EnergyUom);
            }
        }
        /// <summary>
        /// Energy is mainly calculated using cals
        /// We set uomEnergy default to cal and so we only convert to KJs 
        /// when a user wishes to change to KJ(s)

        /// GoalLose will reduce total AllowedEnergy by 20%
        /// GoalGain will increase total AllowedEnergy by 20%
        /// </summary>
        public double AllowedEnergy
        {
            get
            {
                // With UomEnergyCal cleared the result is in kilojoules: 2277.36 cal shows as
                // 2277, or as 2277.36 * 4.1868 = 9535 kj.
                double energyinCal = this.AllowedEnergyInCal;
                double energyinKj  = energyinCal * CALTOKJ;

                // Default uom is cal.
                // User can change to kj
                if (this.UomEnergyCal)
                {
                    // round up to 0dp values
                    return Math.Round(energyinCal, 0);
                }
                else
                {
                    return Math.Round(energyinKj, 0);
                }
            }
        }
        public double AllowedEnergyInCal
        {
            get
            {
                // Calculation of Energy requirement is done in lbs and inches
                // or in kg and cm
                double weight = 0;
                double.TryParse(MyWeight, out weight);
                double height = 0;
                double.TryParse(MyHeight, out height);
                // Metric height in metres becomes whole centimetres, for example 1.65 to 165. Feet
                // become inches, for example 6 to 72.
                height = UomWeightLbs ? height * FTTOIN : Math.Round(height * 100); // Get to inches or to cm
                // If UomWeightLbs is TRUE we only need to multiple height by FTTOIN
                // else we need to multiple height by 100 to get to cm
                double Age    = 0;
                double.TryParse(MyAge, out Age);

                // If age, weight or height is zero, negative or unparseable, the result is 0
                // rather than a partial estimate.
                if(Age > 0 && weight > 0 && height > 0)
                {
                    double BMR = 0;
                    double energy;

                    // Example, male in lbs: 66 + 6.23 * 180 + 12.7 * 72 - 6.8 * 30 = 1897.8 for
                    // 180 lb, 6 ft and age 30. Female in kg: 655 + 9.6 * 60 + 1.8 * 165 - 4.7 * 30
                    // = 1387.
                    if(UomWeightLbs)
                    {
                        // Only SexFemale is read; when it is false the male formula is used,
                        // whatever SexMale holds.
                        if(SexFemale) BMR = 655 + (4.35  * weight)  + (4.7  * height) - (4.7 * Age);
                        else          BMR =  66 + (6.23  * weight)  + (12.7 * height) - (6.8 * Age);
                    }
                    else
                    {
                        if (SexFemale) BMR = 655 + (9.6  * weight)  + (1.8  * height) - (4.7 * Age);
                        else           BMR =  66 + (13.7 * weight)  + (5    * height) - (6.8 * Age);
                    }

                    // A comma is turned into a point before the invariant parse, so "1,375" reads
                    // as 1.375. Text that still fails to parse falls back to 1.2.
                    double factor;
                    // Stored as "1.375" by the exercise options, or in the phone's culture by the text box
                    if (!double.TryParse(this.MyActivityFactor.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out factor)) factor = 1.2;

                    // Example: 1897.8 * 1.2 = 2277.36 cal before the goal adjustment.
                    energy = BMR * factor;

                    // Lose weight
                    if (GoalLose)
                    {
                        // Reducing by 20% of total AllowedEnergy
                        energy = energy * 0.8;
                    }
                    // Gain weight
                    else if (GoalGain)
                    {
                        // Increasing by 20% of total AllowedEnergy
                        energy = energy * 1.2;
                    }

                    // With GoalLose, 2277.36 becomes 1821.89. GoalLose is checked first, so it
                    // wins if GoalGain is also set; GoalMaintain is not read here.
                    return energy;
                }

                return 0;
            }
        }
        public string EnergyUom
        {
            get
            {
                string str;
                // Any state other than UomEnergyCal set reports kj.
                if (!this.UomEnergyCal)
                {
                    str = "kj";
                }
                else
                {
                    str = "cal";
                }

                return str;
            }
        }
        public string WeightUom
        {
            get
            {
                // Weight and height units both follow UomWeightLbs alone.
                if (!this.UomWeightLbs)
                    return "kg";

                return "lbs";
            }
        }
        public string HeightUom
        {
            get
            {
                if(!this.UomWeightLbs)
                    return "m";

                return "ft";
            }
        }
        public bool SexMale
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_SEX_MALE, DEFAULT_SEX_MALE);
            }
            set
            {
                // SexMale and SexFemale are stored independently; neither setter clears the other
                // flag.
                if (AddOrUpdateValue(NAME_SEX_MALE, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public bool SexFemale
        {
            get { return this.GetValueOrDefault<bool>(NAME_SEX_FEMALE, DEFAULT_SEX_FEMALE); }
            set
            {
                if (AddOrUpdateValue(NAME_SEX_FEMALE, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        /// <summary>
        /// Sets the MyActivityFactor
        /// This sets the factor for calculating Basal Metabolic Rate (AllowedEnergy)
        /// </summary>
        public bool Exercise0 // Exercise factor 0 days (1.2)
        {
            get
            {
                if(this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_EXERCISE0, DEFAULT_EXERCISE0);
            }
            set
            {
                // MyActivityFactor is written only when an option is turned on; turning one off
                // keeps the current factor. The MyActivityFactor setter raises AllowedEnergy.
                if (AddOrUpdateValue(NAME_EXERCISE0, value))
                {
                    // Doing it here updates the Basal Metabolic Rate unit (Joules or Calories)
                    // as it is based on the MyActivityFactor property
                    if (value) MyActivityFactor = DEFAULT_ACTIVITYFACTOR; // 1.2
                    Save();
                }
            }
        }
        public bool Exercise3 // Exercise factor 3 days (1.375)
        {
            get
            {
                if(this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_EXERCISE3, DEFAULT_EXERCISE3);
            }
            set
            {
                // Factors are stored as text with a point, which the parse in AllowedEnergyInCal
                // reads the same in any culture.
                if(AddOrUpdateValue(NAME_EXERCISE3, value))
                {
                    // Doing it here updates the Basal Metabolic Rate unit (Joules or Calories)
                    // as it is based on the MyActivityFactor property
                    if (value) MyActivityFactor = "1.375";
                    Save();
                }
            }
        }
        public bool Exercise5 // Exercsie factor 5 days (1.55)
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_EXERCISE5, DEFAULT_EXERCISE5);
            }
            set
            {
                if (AddOrUpdateValue(NAME_EXERCISE5, value))
                {
                    // Doing it here updates the Basal Metabolic Rate unit (Joules or Calories)
                    // as it is based on the MyActivityFactor property
                    if (value) MyActivityFactor = "1.55";
                    Save();
                }
            }
        }
        public bool Exercise7 // Exercise factor 7 days (1.725)
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_EXERCISE7, DEFAULT_EXERCISE7);
            }
            set
            {
                if (AddOrUpdateValue(NAME_EXERCISE7, value))
                {
                    // Doing it here updates the Basal Metabolic Rate unit (Joules or Calories)
                    // as it is based on the MyActivityFactor property
                    if (value) MyActivityFactor = "1.725";
                    Save();
                }
            }
        }
        public bool Exercise14 // Exercise factor 14 days (1.9)
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_EXERCISE14, DEFAULT_EXERCISE14);
            }
            set
            {
                if (AddOrUpdateValue(NAME_EXERCISE14, value))
                {
                    // Doing it here updates the Basal Metabolic Rate unit (Joules or Calories)
                    // as it is based on the MyActivityFactor property
                    if (value) MyActivityFactor = "1.9";
                    Save();
                }
            }
        }
        public bool GoalMaintain
        {
            get 
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_GOALMAINTAIN, DEFAULT_GOALMAINTAIN); 
            }
            set
            {
                if (AddOrUpdateValue(NAME_GOALMAINTAIN, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public bool GoalLose
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_GOALLOSE, DEFAULT_GOALLOSE); 
            }
            set
            {
                if (AddOrUpdateValue(NAME_GOALLOSE, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        public bool GoalGain
        {
            get
            {
                if (this.IsInDesignMode)
                    return false;

                return this.GetValueOrDefault<bool>(NAME_GOALGAIN, DEFAULT_GOALGAIN);
            }
            set
            {
                if (AddOrUpdateValue(NAME_GOALGAIN, value))
                {
                    RaisePropertyChanged("AllowedEnergy");
                    Save();
                }
            }
        }
        #endregion
        #region CONSTRUCTOR
        public AppSettings()
        {
            // IsolatedStorageSettings is opened only outside the designer.
            if (!this.IsInDesignMode)
            {
                this._Settings = IsolatedStorageSettings.ApplicationSettings;
            }
        }
        #endregion
        #region FUNCTIONS
        /// <summary>
        /// Values are compared with object.Equals, so boxed bools and strings compare by value. A
        /// first write counts as a change even if it equals the default. Changes stay in memory
        /// until Save runs.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool valueChanged = false;

            if (_Settings.Contains(Key))
            {
                // Value changed
                if (!Equals(_Settings[Key], value))
                {
                    _Settings[Key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                _Settings.Add(Key, value);
                valueChanged = true;
            }

            return valueChanged;
        }
        /// <summary>
        /// The stored object is cast to T as is, so a key saved with another type throws
        /// InvalidCastException.
        /// </summary>
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;

            if (_Settings.Contains(Key))
            {
                value = (T)_Settings[Key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }
        public void Save()
        {
            // Writes all settings to isolated storage; each setter calls it after a change.
            _Settings.Save();
        }
        #endregion
    }
}
