// Stand-in of the Windows Phone 8 SDK's phone parts that Snap a Calorie uses: pages and their frame,
// the Panorama, the web browser, the application service, the live tile, the tasks that open the
// phone's own screens, and the store's licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Carries no Uri or NavigationMode in this stub, unlike the SDK's, so a page cannot tell a new
    /// visit from a return.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        // Kept for this instance of the page.
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        // Creates the page whose XAML the app embeds at that path.
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            // The whole original string, query included, names the embedded resource, so a Uri
            // ending in '?key=value' finds no XAML here, while the SDK hands the query to the
            // page's NavigationContext.
            using (var stream = assembly.GetManifestResourceStream(source.OriginalString.TrimStart('/')))
            {
                if (stream == null)
                {
                    var args = new NavigationFailedEventArgs(new InvalidOperationException("No XAML was found at the location '" + source + "'."));
                    NavigationFailed?.Invoke(this, args);
                    if (!args.Handled) throw args.Exception;
                    return false;
                }
                var type = assembly.GetType((string)XDocument.Load(stream).Root.Attribute(X + "Class"));
                var page = (PhoneApplicationPage)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
                if (Content != null) backStack.Push((PhoneApplicationPage)Content);
                // Runs before Navigate returns, so OnNavigatedFrom, Navigated and OnNavigatedTo
                // have all happened by then; on the phone navigation is asynchronous and these
                // come later.
                Show(page);
                return true;
            }
        }

        // Returns to the same instance of the page before.
        public void GoBack()
        {
            Show(backStack.Pop());
        }

        private void Show(PhoneApplicationPage page)
        {
            var args = new NavigationEventArgs();
            (Content as PhoneApplicationPage)?.OnNavigatedFrom(args);
            page.NavigationService = new NavigationService(this);
            page.Parent = this;
            Content = page;
            Navigated?.Invoke(this, args);
            page.OnNavigatedTo(args);
        }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : ItemsControl
    {
        private int selectedIndex;

        public object Title { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem
        {
            get { return Items[selectedIndex]; }
        }

        // Selects that item.
        public object DefaultItem
        {
            // Always gives the first item here, whereas the SDK's Panorama gives back the item
            // that was set as default.
            get { return Items[0]; }
            set { SelectedIndex = Items.IndexOf(value); }
        }
    }

    public class WebBrowser : FrameworkElement
    {
        public Uri Source { get; set; }

        /// <summary>
        /// Only stores the address: nothing is loaded and no navigation events are raised, unlike
        /// the SDK's WebBrowser.
        /// </summary>
        public void Navigate(Uri uri)
        {
            Source = uri;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void OnClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }

        // One of the phone's own screens: the app is in the background while it is open.
        internal static string InBackground(Func<string> screen)
        {
            Current?.Deactivated?.Invoke(Current, new DeactivatedEventArgs());
            var answer = screen();
            Current?.Activated?.Invoke(Current, new ActivatedEventArgs());
            return answer;
        }
    }

    public abstract class ShellTileData
    {
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    public class ShellTile
    {
        private static readonly ShellTile primary = new ShellTile();

        internal StandardTileData Data = new StandardTileData();

        // The app's primary tile.
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return new[] { primary }; }
        }

        public void Update(ShellTileData data)
        {
            Data = (StandardTileData)data;
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { OK, Cancel }

    public class PhotoResult : EventArgs
    {
        public PhotoResult(TaskResult taskResult)
        {
            TaskResult = taskResult;
        }

        public TaskResult TaskResult { get; private set; }
        public Stream ChosenPhoto { get; internal set; }
    }

    public class CameraCaptureTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            // Completed is raised before Show returns; on the phone it comes later, after the
            // chooser closes and the app is active again.
            Completed?.Invoke(this, PhotoTask.Take("[camera] photo file (empty cancels)?"));
        }
    }

    public class PhotoChooserTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Completed?.Invoke(this, PhotoTask.Take("[photos] photo file (empty cancels)?"));
        }
    }

    internal static class PhotoTask
    {
        // The user answers with a photo's path; an empty answer cancels.
        internal static PhotoResult Take(string question)
        {
            var path = PhoneApplicationService.InBackground(() => Microsoft.Phone.PhoneScreen.Ask(question))?.Trim();
            if (string.IsNullOrEmpty(path)) return new PhotoResult(TaskResult.Cancel);
            return new PhotoResult(TaskResult.OK) { ChosenPhoto = new MemoryStream(File.ReadAllBytes(path)) };
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            PhoneApplicationService.InBackground(() =>
            {
                Microsoft.Phone.PhoneScreen.Show(string.Format("[mail] to: {0}\n[mail] subject: {1}\n[mail] body: {2}", To, Subject, Body));
                return null;
            });
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            PhoneApplicationService.InBackground(() =>
            {
                Microsoft.Phone.PhoneScreen.Show("[store] review of this app");
                return null;
            });
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            PhoneApplicationService.InBackground(() =>
            {
                Microsoft.Phone.PhoneScreen.Show("[store] page of this app");
                return null;
            });
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // Meant for tests only: the store's answer stays trial (unpaid) unless a test sets this.
        internal static bool PaidForTests;

        public bool IsTrial()
        {
            return !PaidForTests;
        }
    }
}
