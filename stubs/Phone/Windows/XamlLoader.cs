// Stand-in for Silverlight's XAML reader behind Application.LoadComponent: creates the elements of a
// component's XAML (not inside DataTemplates, which load on LoadContent), sets plain attribute
// values, wires event attributes to the component's handler methods, fills x:Key resources and
// ApplicationLifetimeObjects, resolves {StaticResource} and {Binding} (attached properties too), and
// registers names for FindName. Attributes naming a property the stand-in does not have are passed
// over.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Carries only a message; Silverlight's exception also reports the line and position in the
    /// XAML where parsing failed.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }

        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Turns XAML text and bound values into the property's type.</summary>
    internal static class XamlValues
    {
        internal static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(double) && text == "Auto")
            {
                return double.NaN;
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (type == typeof(ImageSource))
            {
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            }
            if (type == typeof(Brush))
            {
                return new SolidColorBrush(Color.Parse(text));
            }
            if (type == typeof(Color))
            {
                return Color.Parse(text);
            }
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            // Only a TimeSpan text is accepted, so "Automatic" or "Forever" throws a
            // FormatException here; Silverlight's XAML accepts both for a Duration.
            if (type == typeof(Duration))
            {
                return new Duration(TimeSpan.Parse(text, CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        internal static object Coerce(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            if (type == typeof(ImageSource) && value is Uri)
            {
                return new BitmapImage((Uri)value);
            }
            if (value is string)
            {
                return Convert((string)value, type);
            }
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A markup extension such as {Binding Path, Mode=TwoWay} read into its parts.</summary>
    internal sealed class MarkupExtension
    {
        public string Name;
        public string Positional;
        public readonly Dictionary<string, string> Named = new Dictionary<string, string>();

        internal static MarkupExtension Parse(string text)
        {
            if (text == null || !text.StartsWith("{") || text.StartsWith("{}"))
            {
                return null;
            }
            string body = text.Substring(1, text.Length - 2).Trim();
            int space = body.IndexOf(' ');
            var ext = new MarkupExtension { Name = space < 0 ? body : body.Substring(0, space) };
            if (space < 0)
            {
                return ext;
            }
            foreach (string part in Split(body.Substring(space + 1)))
            {
                int eq = part.IndexOf('=');
                int brace = part.IndexOf('{');
                if (eq > 0 && (brace < 0 || eq < brace))
                {
                    ext.Named[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                }
                else
                {
                    ext.Positional = part.Trim();
                }
            }
            return ext;
        }

        /// <summary>
        /// Splits on commas outside braces only; single quotes are not treated specially, so a
        /// comma inside a quoted value splits the argument and the quotes stay in the value, unlike
        /// Silverlight's parser.
        /// </summary>
        static IEnumerable<string> Split(string args)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == '{') depth++;
                else if (args[i] == '}') depth--;
                else if (args[i] == ',' && depth == 0)
                {
                    yield return args.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return args.Substring(start);
        }
    }

    internal sealed class XamlLoader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        static readonly string[] PresentationClr =
        {
            "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging",
            "System.Windows", "System.Windows.Documents", "System.Windows.Data"
        };

        readonly object component;
        readonly Dictionary<string, object> names;
        /// <summary>The elements being loaded, outermost first, whose resources are in scope.</summary>
        readonly List<object> scope;

        XamlLoader(object component, Dictionary<string, object> names, IEnumerable<object> scope)
        {
            this.component = component;
            this.names = names;
            this.scope = new List<object>(scope);
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            XElement root = Read(uri);
            var loader = new XamlLoader(component, new Dictionary<string, object>(), Enumerable.Empty<object>());
            var fe = component as FrameworkElement;
            if (fe != null)
            {
                fe.NameScope = loader.names;
            }
            loader.scope.Add(component);
            loader.Fill(component, root);
        }

        /// <summary>Reads "/Assembly;component/path.xaml" from the assembly's resources.</summary>
        internal static XElement Read(Uri uri)
        {
            string text = uri.OriginalString.TrimStart('/');
            int marker = text.IndexOf(";component/", StringComparison.Ordinal);
            if (marker < 0)
            {
                throw new XamlParseException("not a component address: " + uri);
            }
            string assemblyName = text.Substring(0, marker);
            string path = text.Substring(marker + ";component/".Length);
            int query = path.IndexOf('?');
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            Stream stream = assembly == null ? null : assembly.GetManifestResourceStream(path);
            if (stream == null)
            {
                throw new XamlParseException("no XAML resource at " + uri);
            }
            using (stream)
            {
                return XDocument.Load(stream).Root;
            }
        }

        internal static Type ResolveType(XName name)
        {
            IEnumerable<string> candidates;
            if (name.NamespaceName == PresentationNs)
            {
                candidates = PresentationClr;
            }
            else if (name.NamespaceName.StartsWith("clr-namespace:"))
            {
                // Any ";assembly=" part is ignored and only assemblies already loaded are
                // searched; Silverlight uses the named assembly to find the type.
                candidates = new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            }
            else
            {
                return null;
            }
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (string ns in candidates)
            {
                foreach (var a in assemblies)
                {
                    var t = a.GetType(ns + "." + name.LocalName, false);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        internal static Type ResolveClass(string fullName)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(fullName, false);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>A DataTemplate's XAML with what it needs to load later.</summary>
        internal sealed class Template
        {
            readonly XElement element;
            readonly object component;
            readonly List<object> scope;

            internal Template(XElement element, object component, List<object> scope)
            {
                this.element = element;
                this.component = component;
                this.scope = scope;
            }

            internal DependencyObject Load()
            {
                var content = element.Elements().FirstOrDefault();
                if (content == null)
                {
                    return null;
                }
                var loader = new XamlLoader(component, new Dictionary<string, object>(), scope);
                var root = loader.Create(content);
                var fe = root as FrameworkElement;
                if (fe != null)
                {
                    fe.NameScope = loader.names;
                }
                return (DependencyObject)root;
            }
        }

        object Create(XElement element)
        {
            if (element.Name.LocalName == "DataTemplate")
            {
                var template = new DataTemplate { Source = new Template(element, component, new List<object>(scope)) };
                Register(element, template);
                return template;
            }
            Type type = ResolveType(element.Name);
            if (type == null)
            {
                throw new XamlParseException("unknown element " + element.Name);
            }
            object instance = Activator.CreateInstance(type);
            scope.Add(instance);
            try
            {
                Fill(instance, element);
            }
            finally
            {
                scope.RemoveAt(scope.Count - 1);
            }
            return instance;
        }

        void Register(XElement element, object instance)
        {
            string name = (string)element.Attribute(XName.Get("Name", XamlNs));
            if (name != null)
            {
                names[name] = instance;
            }
        }

        void Fill(object instance, XElement element)
        {
            Register(element, instance);
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                {
                    if (attribute.Name == XName.Get("Name", XamlNs) && instance is FrameworkElement)
                    {
                        ((FrameworkElement)instance).Name = attribute.Value;
                    }
                    else if (!attribute.IsNamespaceDeclaration && attribute.Name.Namespace != XamlNs && attribute.Name.LocalName.Contains("."))
                    {
                        SetAttached(instance, element, attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value);
                    }
                    continue;
                }
                string name = attribute.Name.LocalName;
                if (name.Contains("."))
                {
                    SetAttached(instance, element, element.Name.NamespaceName, name, attribute.Value);
                }
                else
                {
                    SetMember(instance, name, attribute.Value);
                }
            }
            foreach (var node in element.Nodes())
            {
                var child = node as XElement;
                if (child == null)
                {
                    var text = node as XText;
                    if (text != null && text.Value.Trim().Length > 0)
                    {
                        AddContent(instance, text.Value.Trim());
                    }
                    continue;
                }
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    SetPropertyElement(instance, child, dot);
                }
                else
                {
                    AddContent(instance, Create(child));
                }
            }
        }

        void SetMember(object instance, string name, string value)
        {
            var type = instance.GetType();
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                var method = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                {
                    throw new XamlParseException(component.GetType().Name + " has no handler " + value + " for " + name);
                }
                ev.AddEventHandler(instance, Delegate.CreateDelegate(ev.EventHandlerType, component, method));
                return;
            }
            var ext = MarkupExtension.Parse(value);
            var property = type.GetProperty(name);
            if (ext != null && ext.Name == "Binding")
            {
                var fe = instance as FrameworkElement;
                if (fe != null && property != null)
                {
                    fe.Bind(name, MakeBinding(ext));
                }
                return;
            }
            object resolved = ext != null ? Resolve(ext) : value;
            // A TemplateBinding is dropped, so the property keeps its default; Silverlight links
            // it to the matching property of the templated control.
            if (property == null || !property.CanWrite || (ext != null && ext.Name == "TemplateBinding"))
            {
                return;
            }
            property.SetValue(instance, resolved is string ? XamlValues.Convert((string)resolved, property.PropertyType) : XamlValues.Coerce(resolved, property.PropertyType), null);
        }

        void SetAttached(object instance, XElement element, string ns, string name, string value)
        {
            int dot = name.IndexOf('.');
            var owner = ResolveType(XName.Get(name.Substring(0, dot), ns));
            var setter = owner == null ? null : owner.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
            if (setter == null)
            {
                return;
            }
            var ext = MarkupExtension.Parse(value);
            if (ext != null && ext.Name == "Binding")
            {
                // An attached property bound in XAML: its owner's field <Name>Property.
                var field = owner.GetField(name.Substring(dot + 1) + "Property", BindingFlags.Public | BindingFlags.Static);
                var fe = instance as FrameworkElement;
                if (fe != null && field != null)
                {
                    fe.SetBinding((DependencyProperty)field.GetValue(null), MakeBinding(ext));
                }
                return;
            }
            object resolved = ext != null ? Resolve(ext) : value;
            var type = setter.GetParameters()[1].ParameterType;
            setter.Invoke(null, new[] { instance, resolved is string ? XamlValues.Convert((string)resolved, type) : XamlValues.Coerce(resolved, type) });
        }

        void SetPropertyElement(object instance, XElement child, int dot)
        {
            string ownerName = child.Name.LocalName.Substring(0, dot);
            string propertyName = child.Name.LocalName.Substring(dot + 1);
            var owner = ResolveType(XName.Get(ownerName, child.Name.NamespaceName));
            var attachedSetter = owner == null ? null : owner.GetMethod("Set" + propertyName, BindingFlags.Public | BindingFlags.Static);
            if (attachedSetter != null)
            {
                attachedSetter.Invoke(null, new[] { instance, Create(child.Elements().First()) });
                return;
            }
            var property = instance.GetType().GetProperty(propertyName);
            if (property == null)
            {
                return;
            }
            object current = property.CanRead ? property.GetValue(instance, null) : null;
            var dictionary = current as ResourceDictionary;
            if (dictionary != null)
            {
                foreach (var item in child.Elements())
                {
                    string key = (string)item.Attribute(XName.Get("Key", XamlNs)) ?? (string)item.Attribute(XName.Get("Name", XamlNs));
                    dictionary[key] = Create(item);
                }
                return;
            }
            var list = current as IList;
            if (list != null && !(current is string))
            {
                foreach (var item in child.Elements())
                {
                    list.Add(Create(item));
                }
                return;
            }
            var first = child.Elements().FirstOrDefault();
            if (first != null && property.CanWrite)
            {
                property.SetValue(instance, XamlValues.Coerce(Create(first), property.PropertyType), null);
            }
        }

        static void AddContent(object instance, object content)
        {
            var attribute = (ContentPropertyAttribute)Attribute.GetCustomAttribute(instance.GetType(), typeof(ContentPropertyAttribute), true);
            if (attribute == null)
            {
                throw new XamlParseException(instance.GetType().Name + " takes no content");
            }
            var property = instance.GetType().GetProperty(attribute.Name);
            var list = property.GetValue(instance, null) as IList;
            if (list != null && property.PropertyType != typeof(object))
            {
                list.Add(content);
            }
            else
            {
                property.SetValue(instance, content is string ? XamlValues.Convert((string)content, property.PropertyType) : content, null);
            }
        }

        Binding MakeBinding(MarkupExtension ext)
        {
            // Only Path, Mode, Converter, ConverterParameter, ElementName and Source are read; any
            // other binding setting, such as RelativeSource or FallbackValue, is dropped, whereas
            // Silverlight applies them.
            var binding = new Binding(ext.Positional ?? (ext.Named.ContainsKey("Path") ? ext.Named["Path"] : ""));
            string text;
            if (ext.Named.TryGetValue("Mode", out text))
            {
                binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), text);
            }
            if (ext.Named.TryGetValue("Converter", out text))
            {
                binding.Converter = (IValueConverter)Resolve(MarkupExtension.Parse(text));
            }
            if (ext.Named.TryGetValue("ConverterParameter", out text))
            {
                binding.ConverterParameter = text;
            }
            if (ext.Named.TryGetValue("ElementName", out text))
            {
                binding.ElementName = text;
            }
            if (ext.Named.TryGetValue("Source", out text))
            {
                binding.Source = Resolve(MarkupExtension.Parse(text));
            }
            return binding;
        }

        object Resolve(MarkupExtension ext)
        {
            switch (ext.Name)
            {
                case "StaticResource":
                    return FindResource(ext.Positional);
                case "x:Null":
                    return null;
                default:
                    return null;
            }
        }

        object FindResource(string key)
        {
            for (int i = scope.Count - 1; i >= 0; i--)
            {
                var fe = scope[i] as FrameworkElement;
                if (fe != null && fe.Resources.Contains(key))
                {
                    return fe.Resources[key];
                }
                var app = scope[i] as Application;
                if (app != null && app.Resources.Contains(key))
                {
                    return app.Resources[key];
                }
            }
            if (scope.Count > 0)
            {
                var first = scope[0] as FrameworkElement;
                if (first != null)
                {
                    var found = first.FindResource(key);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            object value = Application.FindApplicationResource(key);
            if (value == null)
            {
                throw new XamlParseException("Cannot find a resource with the name/key " + key);
            }
            return value;
        }
    }
}
