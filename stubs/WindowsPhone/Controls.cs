// Stand-in of the Silverlight controls of Windows Phone 8 that Snap a Calorie's pages use:
// their properties, events and children, with no layout, styles or drawing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Panel : FrameworkElement
    {
        /// <summary>
        /// A list of any object, unlike the phone's UIElementCollection, which takes only
        /// UIElements; Visuals skips the items that are not FrameworkElements.
        /// </summary>
        public IList Children { get; } = new List<object>();

        internal override IEnumerable<FrameworkElement> Visuals
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set
            {
                // Setting Text raises no TextChanged here, unlike the phone's TextBox.
                text = value;
                WriteBack("Text", value);
            }
        }

        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal void OnGotFocus()
        {
            GotFocus?.Invoke(this, new RoutedEventArgs());
        }

        internal void OnLostFocus()
        {
            LostFocus?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> Visuals
        {
            get { return Content is FrameworkElement element ? new[] { element } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Button : ButtonBase
    {
    }

    public class RadioButton : ButtonBase
    {
        private bool? isChecked = false;

        public string GroupName { get; set; }

        // Checking one first unchecks the others of its group on the page, then checks it; as on the phone,
        // setting the value that it already has changes nothing and writes nothing back.
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked) return;
                if (value == true && !Refreshing)
                {
                    var root = (FrameworkElement)this;
                    while (root.Parent != null) root = root.Parent;
                    foreach (var other in Descendants(root).OfType<RadioButton>())
                    {
                        // The group is every radio button on the page with an equal GroupName,
                        // null included; on the phone, buttons with no GroupName are grouped only
                        // with others of the same parent.
                        if (other != this && other.GroupName == GroupName && other.IsChecked == true) other.IsChecked = false;
                    }
                }
                isChecked = value;
                WriteBack("IsChecked", value);
            }
        }

        private static IEnumerable<FrameworkElement> Descendants(FrameworkElement element)
        {
            return new[] { element }.Concat(element.Visuals.SelectMany(Descendants));
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ItemsControl : FrameworkElement
    {
        private List<FrameworkElement> generated = new List<FrameworkElement>();

        public IList Items { get; } = new List<object>();
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        internal override IEnumerable<FrameworkElement> Visuals
        {
            get { return Items.OfType<FrameworkElement>().Concat(generated); }
        }

        // One instance of the template per item, with the item as its DataContext.
        internal void Generate()
        {
            // Items are built only when Generate runs, unlike the phone's ItemsControl, which
            // rebuilds them when ItemsSource is set or its collection changes.
            if (ItemsSource == null || ItemTemplate == null) return;
            generated = ItemsSource.Cast<object>().Select(item =>
            {
                var element = (FrameworkElement)XamlLoader.Create(ItemTemplate.Markup, ItemTemplate.Root, this);
                element.DataContext = item;
                return element;
            }).ToList();
        }
    }

    public class ListBox : ItemsControl
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    // While open, its Child is shown above the page.
    public class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Open = new List<Popup>();
        private bool isOpen;

        public UIElement Child { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                // No Opened or Closed event is raised, unlike the phone's Popup.
                isOpen = value;
                Open.Remove(this);
                if (value) Open.Add(this);
            }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline
    {
        internal string TargetName, TargetProperty;
    }

    // There is no animation here: Begin sets, at once, each animation's target to its last key frame's value.
    public class Storyboard : Timeline
    {
        // The page that holds the storyboard, where its targets are found by name.
        internal FrameworkElement Root;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.TargetName = name;
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.TargetProperty = path;
        }

        public void Begin()
        {
            foreach (var animation in Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                var target = Root.Names[animation.TargetName];
                var property = target.GetType().GetProperty(animation.TargetProperty);
                property.SetValue(target, XamlLoader.ConvertTo(animation.KeyFrames.Last().Value, property.PropertyType));
            }
        }
    }

    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame
    {
        public object Value { get; set; }
    }
}
