using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using taldeTor.SnapACalorie.ViewModels;
using System.IO.IsolatedStorage;
using taldeTor.SnapACalorie.TableData;

namespace taldeTor.SnapACalorie
{
    public partial class App : Application
    {
        #region FIELDS
        /// <summary>
        /// Shared view model, created on the first read of ViewModel and then kept for the life of
        /// the process.
        /// </summary>
        static CalorieItemViewModel _ViewModel = null;
        /// <summary>
        /// Set once InitializePhoneApplication has created the frame, so a second call does
        /// nothing.
        /// </summary>
        bool phoneApplicationInitialized = false;
        #endregion
        #region PROPERTIES
        public static CalorieItemViewModel ViewModel
        {
            // Delay loading of the ViewModel until it is first needed
            get
            {
                if (_ViewModel == null)
                {
                    _ViewModel = new CalorieItemViewModel();
                }

                return _ViewModel;
            }
        }

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }
        #endregion
        #region CONSTRUCTORS
        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global Exception or event handler for when app fails on startup
            this.UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // Create the database if it does not exist.
            using (CalorieItemDataContext calorieItemDB = new CalorieItemDataContext(CalorieItemDataContext.DBConnectionString))
            {
                // This check runs before the LoadData call below, so the database file already
                // exists when the view model loads. CreateDatabase builds the tables mapped on
                // CalorieItemDataContext.
                if (calorieItemDB.DatabaseExists() == false)
                {
                    // Create the local database.
                    calorieItemDB.CreateDatabase();
                }
            }

            // Load data immediately for quick startup                
            ViewModel.LoadData();
        }
        #endregion
        #region FUNCTIONS
        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            ViewModel.LoadData();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            ViewModel.LoadData();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
            else
            {
                // Marking the failure handled keeps the runtime from closing the app; the
                // exception goes to the view model instead.
                e.Handled = true;

                ViewModel.HandleException(e.Exception);
            }
        }
        #endregion
        #region INITIALIZATION
        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            else
            {
                // Setting Handled stops the runtime from terminating the app, so outside a
                // debugger every unhandled exception is passed to the view model and the app keeps
                // running.
                e.Handled = true;

                ViewModel.HandleException(e.ExceptionObject);
            }
        }
        // Initialize the phone application.
        void InitializePhoneApplication()
        {
            // Only one frame and one set of frame handlers is ever created, however often this is
            // called.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The first completed navigation sets RootVisual and then unhooks itself; until then
            // the splash screen stays on screen.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion
    }
}
