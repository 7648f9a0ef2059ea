// Stand-in of the Silverlight runtime of Windows Phone 8 (System.Windows): the application, elements,
// resources, bindings and message box as Snap a Calorie uses them. No layout and no drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Resources;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class DataTemplate
    {
        internal XElement Markup;
        internal object Root;
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual { get; set; }

        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // The phone hands an exception of a user's action to the app; false: the app ends.
        internal bool Handle(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        // A file shipped beside the app's assembly.
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var folder = Path.GetDirectoryName(Current.GetType().Assembly.Location);
            var path = Path.Combine(folder, uriResource.OriginalString.Replace('\\', '/').TrimStart('/'));
            // A missing file throws FileNotFoundException here, where Silverlight's
            // GetResourceStream returns null, and a '/Assembly;component/' form is joined into the
            // path as it stands instead of being resolved to a resource.
            return new StreamResourceInfo(File.OpenRead(path), null);
        }

        // Reads the XAML embedded at "/Assembly;component/path" into the object that it describes.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString.Split(new[] { ";component/" }, StringSplitOptions.None)[1];
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path))
            {
                XamlLoader.Load(component, XDocument.Load(stream).Root);
            }
        }
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
        public Settings Settings { get; } = new Settings();
    }

    public class Content
    {
        // The phone's screen is 480 pixels wide.
        public double ActualWidth
        {
            get { return 480; }
        }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public static class MessageBox
    {
        // The phone asks the user; the answer is the next line of input.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var answer = Microsoft.Phone.PhoneScreen.Ask(string.Format("[message] {0}: {1} ({2})", caption, messageBoxText,
                button == MessageBoxButton.OK ? "ok" : "ok/cancel"));
            return button == MessageBoxButton.OKCancel && answer?.Trim() != "ok" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        internal static bool Refreshing;
        internal readonly List<KeyValuePair<PropertyInfo, Binding>> Bindings = new List<KeyValuePair<PropertyInfo, Binding>>();
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        private object dataContext;

        public string Name { get; set; }
        public double Width { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        // Inherited from the parent unless set here.
        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set { dataContext = value; }
        }

        public object FindName(string name)
        {
            object found;
            return Names.TryGetValue(name, out found) ? found : null;
        }

        internal virtual IEnumerable<FrameworkElement> Visuals
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        // Sets every bound property from its source, here and below, without writing back.
        internal void Refresh()
        {
            foreach (var binding in Bindings.ToList())
            {
                Apply(binding.Key, binding.Value);
            }
            (this as System.Windows.Controls.ItemsControl)?.Generate();
            foreach (var child in Visuals.ToList())
            {
                child.Refresh();
            }
        }

        internal void Apply(PropertyInfo property, Binding binding)
        {
            object value;
            if (!binding.TryGetValue(this, out value)) return;
            if (binding.Converter != null)
            {
                // The converter parameter is always null, as this stub reads no
                // ConverterParameter.
                value = binding.Converter.Convert(value, property.PropertyType, null, CultureInfo.CurrentCulture);
            }
            Refreshing = true;
            try
            {
                property.SetValue(this, XamlLoader.ConvertTo(value, property.PropertyType));
            }
            finally
            {
                Refreshing = false;
            }
        }

        // A TwoWay binding writes a property's new value to its source.
        internal void WriteBack(string property, object value)
        {
            if (Refreshing) return;
            foreach (var binding in Bindings.Where(b => b.Key.Name == property && b.Value.Mode == BindingMode.TwoWay))
            {
                // The value goes to the source as it is: ConvertBack is never called, where a
                // Silverlight TwoWay binding with a converter calls it.
                binding.Value.SetValue(this, value);
            }
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public enum BindingMode { OneWay, TwoWay }

    internal class Binding
    {
        public string Path = string.Empty;
        public object Source;
        public BindingMode Mode;
        public IValueConverter Converter;

        // Follows the dotted path from Source, else from the element's DataContext.
        private object Follow(FrameworkElement element, string[] steps)
        {
            var value = Source ?? element.DataContext;
            foreach (var step in steps)
            {
                value = value?.GetType().GetProperty(step)?.GetValue(value);
            }
            return value;
        }

        private string[] Steps
        {
            get { return Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        internal bool TryGetValue(FrameworkElement element, out object value)
        {
            var steps = Steps;
            var owner = Follow(element, steps.Take(steps.Length - 1).ToArray());
            var property = steps.Length == 0 ? null : owner?.GetType().GetProperty(steps.Last());
            value = steps.Length == 0 ? owner : property?.GetValue(owner);
            return owner != null && (steps.Length == 0 || property != null);
        }

        internal void SetValue(FrameworkElement element, object value)
        {
            var steps = Steps;
            var owner = Follow(element, steps.Take(steps.Length - 1).ToArray());
            var property = owner?.GetType().GetProperty(steps.Last());
            property?.SetValue(owner, XamlLoader.ConvertTo(value, property.PropertyType));
        }
    }
}

namespace Microsoft.Phone
{
    // The phone's own screens (a question, the camera, mail, the store) print here, and the user answers with a line.
    internal static class PhoneScreen
    {
        internal static string Ask(string question)
        {
            Console.WriteLine(question);
            return Console.ReadLine();
        }

        internal static void Show(string text)
        {
            Console.WriteLine(text);
        }
    }
}
