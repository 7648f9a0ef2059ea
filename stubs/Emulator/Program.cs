// Stand-in of the phone: starts the app as Windows Phone does, draws its screen as lines of text and
// plays the user's touch from commands read a line each from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Emulator
{
    public static class Program
    {
        private static taldeTor.SnapACalorie.App app;
        private static TextBox focused;
        private static List<FrameworkElement> shown = new List<FrameworkElement>();

        public static int Main(string[] args)
        {
            Start();
            return Run();
        }

        // Creates App (the class the phone calls), raises Launching and opens the main page.
        public static void Start()
        {
            app = new taldeTor.SnapACalorie.App();
            PhoneApplicationService.Current.OnLaunching();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        // Draws the screen after each step and reads the next command, until the input or the app ends.
        public static int Run()
        {
            while (true)
            {
                Draw();
                var line = Console.ReadLine();
                if (line == null) return Close();
                var words = line.Trim().Split(new[] { ' ' }, 2);
                try
                {
                    if (words[0] == "back" && !app.RootFrame.CanGoBack) return Close();
                    Do(words);
                }
                catch (Exception ex)
                {
                    // As on the phone: the app's UnhandledException gets it, and the app ends if it leaves it unhandled.
                    if (!app.Handle(ex))
                    {
                        Console.Error.WriteLine("The app ended on an unhandled exception: " + ex);
                        return 1;
                    }
                }
            }
        }

        private static void Do(string[] words)
        {
            switch (words[0])
            {
                case "tap":
                    var name = words[1];
                    int index = 1, space = name.LastIndexOf(' ');
                    if (space > 0 && int.TryParse(name.Substring(space + 1), out index)) name = name.Substring(0, space);
                    var button = shown.Concat(Popups()).OfType<ButtonBase>().Where(b => !(b is RadioButton) && Named(b, name)).ElementAtOrDefault(Math.Max(index, 1) - 1);
                    if (button == null) break;
                    Focus(null);
                    // A tap raises Click and then runs the Command at once, with none of the
                    // press, pointer or Tap events that a touch on the phone raises first.
                    button.OnClick();
                    break;
                case "check":
                    var radio = shown.OfType<RadioButton>().FirstOrDefault(r => Named(r, words[1]));
                    if (radio == null) break;
                    Focus(null);
                    // Checking sets IsChecked directly, so the radio button's Click and Command do
                    // not run, unlike a touch on the phone.
                    radio.IsChecked = true;
                    break;
                case "type":
                    var typed = words[1].Split(new[] { ' ' }, 2);
                    var box = shown.OfType<TextBox>().FirstOrDefault(t => t.Name == typed[0]);
                    if (box == null) break;
                    Focus(box);
                    // Typing sets the whole Text in one step, where the phone's keyboard changes
                    // it a key at a time; with no text after the name, the box only gets the
                    // focus.
                    if (typed.Length > 1) box.Text = typed[1];
                    break;
                case "swipe":
                    // A swipe sets SelectedIndex directly, with no panning between the items as on
                    // the phone.
                    Panorama().SelectedIndex = int.Parse(words[1]);
                    break;
                case "back":
                    Focus(null);
                    app.RootFrame.GoBack();
                    break;
                default:
                    Console.WriteLine("Commands: tap NAME [N], type NAME [TEXT], check NAME, swipe N, back");
                    break;
            }
        }

        private static bool Named(ContentControl control, string name)
        {
            return control.Name == name || Convert.ToString(control.Content) == name;
        }

        // The control that had the focus loses it before the next one gets it.
        private static void Focus(TextBox box)
        {
            if (focused == box) return;
            focused?.OnLostFocus();
            focused = box;
            box?.OnGotFocus();
        }

        private static Panorama Panorama()
        {
            return shown.OfType<Panorama>().First();
        }

        private static IEnumerable<FrameworkElement> Popups()
        {
            return Popup.Open.Select(p => p.Child).OfType<FrameworkElement>().SelectMany(Tree);
        }

        private static IEnumerable<FrameworkElement> Tree(FrameworkElement element)
        {
            return new[] { element }.Concat(element.Visuals.SelectMany(Tree));
        }

        // The app ends as on the phone: the page gets OnNavigatedFrom, then Closing.
        private static int Close()
        {
            Focus(null);
            var page = (PhoneApplicationPage)app.RootFrame.Content;
            page.OnNavigatedFrom(new NavigationEventArgs());
            PhoneApplicationService.Current.OnClosing();
            return 0;
        }

        private static void Draw()
        {
            var page = (PhoneApplicationPage)app.RootFrame.Content;
            if (focused != null && !Tree(page).Contains(focused)) focused = null;
            shown = new List<FrameworkElement>();
            Console.WriteLine("---");
            page.Refresh();
            Draw(page, shown);
            foreach (var popup in Popup.Open.ToList())
            {
                var child = (FrameworkElement)popup.Child;
                child.Refresh();
                Draw(child, new List<FrameworkElement>());
            }
            var tile = ShellTile.ActiveTiles.First().Data;
            Console.WriteLine("tile: {0} | {1}", tile.BackContent, tile.BackgroundImage);
        }

        // One line an element, depth first; Collapsed elements are left out.
        private static void Draw(FrameworkElement element, List<FrameworkElement> drawn)
        {
            if (element.Visibility == Visibility.Collapsed) return;
            drawn.Add(element);
            switch (element)
            {
                case TextBlock text:
                    Console.WriteLine(text.Text);
                    break;
                case TextBox box:
                    Console.WriteLine("[{0}: {1}]", box.Name, box.Text);
                    break;
                case RadioButton radio:
                    Console.WriteLine("({0}) {1}", radio.IsChecked == true ? "o" : " ", radio.Content);
                    break;
                case Button button:
                    Console.WriteLine("({0})", button.Content);
                    break;
                case Image image:
                    var source = image.Source as BitmapSource;
                    Console.WriteLine(source == null ? "[no image]" : string.Format("[image {0}x{1}]", source.PixelWidth, source.PixelHeight));
                    break;
                case WebBrowser browser:
                    Console.WriteLine("[web: {0}]", browser.Source);
                    break;
                case Panorama panorama:
                    Console.WriteLine(panorama.Title);
                    var item = (PanoramaItem)panorama.SelectedItem;
                    Console.WriteLine(item.Header);
                    Draw((FrameworkElement)item.Content, drawn);
                    return;
            }
            foreach (var child in element.Visuals) Draw(child, drawn);
        }
    }
}
