// Stand-in of Silverlight's XAML reader: builds the objects of a page's markup at run time.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces =
            { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media.Animation" };

        // Reads the markup into the existing root object (a page, a control or the App).
        internal static void Load(object root, XElement markup)
        {
            Fill(root, markup, root, null);
        }

        internal static object Create(XElement markup, object root, FrameworkElement parent)
        {
            var type = FindType(markup.Name, root);
            if (type == null) throw new InvalidOperationException("The stand-in has no element " + markup.Name);
            var created = Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
            Fill(created, markup, root, parent);
            return created;
        }

        private static Type FindType(XName name, object root)
        {
            var ns = name.NamespaceName;
            // The assembly part of a clr-namespace is dropped, so only this assembly and the
            // root's are searched, where the XAML reader loads the assembly it names.
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : DefaultNamespaces;
            return namespaces.SelectMany(n => new[] { typeof(XamlLoader).Assembly, root.GetType().Assembly }
                    .Select(a => a.GetType(n + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
        }

        private static void Fill(object target, XElement markup, object root, FrameworkElement parent)
        {
            var element = target as FrameworkElement;
            if (element != null && parent != null) element.Parent = parent;
            var scope = element ?? parent;
            var template = target as DataTemplate;
            if (template != null)
            {
                template.Markup = markup.Elements().First();
                template.Root = root;
                return;
            }
            if (target is Storyboard) ((Storyboard)target).Root = (FrameworkElement)root;
            foreach (var attribute in markup.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    if (element != null) element.Name = attribute.Value;
                    if (root is FrameworkElement) ((FrameworkElement)root).Names[attribute.Value] = target;
                }
                if (attribute.Name.Namespace == X) continue;
                if (name.Contains('.'))
                {
                    // An attached property, as Storyboard.TargetName: its owner's static Set method, where it has one.
                    var dot = name.IndexOf('.');
                    var setter = FindType(XName.Get(name.Substring(0, dot), attribute.Name.NamespaceName), root)?.GetMethod("Set" + name.Substring(dot + 1));
                    setter?.Invoke(null, new[] { target, ConvertTo(attribute.Value, setter.GetParameters()[1].ParameterType) });
                    continue;
                }
                var evt = target.GetType().GetEvent(name);
                if (evt != null)
                {
                    var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, root, handler));
                    continue;
                }
                var property = target.GetType().GetProperty(name);
                // Unknown or read-only properties are skipped without a word, as are unknown
                // attached properties and property elements, where the XAML reader throws a parse
                // error.
                if (property == null || !property.CanWrite) continue;
                var value = attribute.Value.StartsWith("{") ? Extension(attribute.Value, scope) : attribute.Value;
                var binding = value as Binding;
                if (binding != null)
                {
                    element.Bindings.Add(new KeyValuePair<PropertyInfo, Binding>(property, binding));
                    element.Apply(property, binding);
                }
                else
                {
                    property.SetValue(target, ConvertTo(value, property.PropertyType));
                }
            }
            foreach (var child in markup.Elements())
            {
                var name = child.Name.LocalName;
                if (!name.Contains('.'))
                {
                    AddChild(target, Create(child, root, scope));
                    continue;
                }
                // A property element: Resources, ItemTemplate, ApplicationLifetimeObjects...
                var property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property == null) continue;
                var current = property.GetValue(target);
                foreach (var item in child.Elements())
                {
                    var created = Create(item, root, scope);
                    if (current is ResourceDictionary) ((ResourceDictionary)current)[(string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name")] = created;
                    else if (current is IList) ((IList)current).Add(created);
                    else property.SetValue(target, created);
                }
            }
        }

        private static void AddChild(object target, object child)
        {
            var children = (target.GetType().GetProperty("Children") ?? target.GetType().GetProperty("Items") ?? target.GetType().GetProperty("KeyFrames"))?.GetValue(target) as IList;
            if (children != null) children.Add(child);
            else target.GetType().GetProperty("Content").SetValue(target, child);
        }

        // {StaticResource Key} or {Binding Path, Source=..., Mode=..., Converter=...}
        private static object Extension(string text, FrameworkElement scope)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var rest = space < 0 ? string.Empty : body.Substring(space + 1).Trim();
            if (kind == "StaticResource") return FindResource(scope, rest);
            var binding = new Binding();
            foreach (var part in SplitArguments(rest))
            {
                var equals = part.IndexOf('=');
                var key = equals < 0 ? "Path" : part.Substring(0, equals).Trim();
                var value = part.Substring(equals + 1).Trim();
                var resolved = value.StartsWith("{") ? Extension(value, scope) : value;
                // Other keys, such as ConverterParameter or ElementName, are ignored, and
                // Mode=OneTime throws because this stub's BindingMode lacks it.
                switch (key)
                {
                    case "Path": binding.Path = value; break;
                    case "Source": binding.Source = resolved; break;
                    case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                    case "Converter": binding.Converter = (IValueConverter)resolved; break;
                }
            }
            return binding;
        }

        private static IEnumerable<string> SplitArguments(string text)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    if (i > start) yield return text.Substring(start, i - start).Trim();
                    start = i + 1;
                }
                else if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
            }
        }

        // The element's and its parents' Resources, then the application's.
        private static object FindResource(FrameworkElement scope, string key)
        {
            for (var element = scope; element != null; element = element.Parent)
            {
                if (element.Resources.ContainsKey(key)) return element.Resources[key];
            }
            return Application.Current.Resources[key];
        }

        internal static object ConvertTo(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value)) return value;
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (target.IsEnum) return Enum.Parse(target, value.ToString());
            if (target == typeof(Uri)) return new Uri(value.ToString(), UriKind.RelativeOrAbsolute);
            // Text goes through Convert.ChangeType with the invariant culture, so XAML shorthand
            // such as Width="Auto", which Silverlight reads as NaN, throws FormatException here.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
