// Stand-in for the resource table of an Android package: ResourceRegistry maps the app's R constants to names and to the resource files (layouts, menus, values) that ship next to the binaries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>
    /// Stand-in only: the resource table. The app build registers its generated constants class
    /// (the ResourceConstant class with nested Layout, Id, Menu, String, Color... classes) together
    /// with the folder that holds the app's Resources (layout/, menu/, values/):
    /// <c>ResourceRegistry.Register(typeof(ResourceConstant), resourcesDirectory)</c>.
    /// Layout and menu ids then find their XML files; ids of views and menu items get names, which
    /// the device uses to print the screen and to tap views by name. Framework ids are named
    /// "android:NAME" (e.g. "android:button1" for a dialog's positive button).
    /// </summary>
    public static partial class ResourceRegistry
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, int> _byName = new Dictionary<string, int>(StringComparer.Ordinal);
        static readonly Dictionary<int, string> _byValue = new Dictionary<int, string>();
        static readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.Ordinal);
        static int _nextSynthetic = 0x00F00001;

        static ResourceRegistry()
        {
            AddName("id", "android:content", FrameworkIds.Content);
            AddName("id", "android:list", FrameworkIds.List);
            AddName("id", "android:message", FrameworkIds.Message);
            AddName("id", "android:title", FrameworkIds.Title);
            AddName("id", "android:button1", FrameworkIds.Button1);
            AddName("id", "android:button2", FrameworkIds.Button2);
            AddName("id", "android:button3", FrameworkIds.Button3);
            AddName("id", "android:home", FrameworkIds.Home);
        }

        /// <summary>The folder registered with the constants (the app's Resources), or null.</summary>
        public static string ResourcesDirectory { get; private set; }

        /// <summary>The package attribute of the app's AndroidManifest.xml when found next to the resources.</summary>
        public static string PackageName { get; private set; } = "app.standin";

        /// <summary>
        /// Registers every int constant of the nested classes of <paramref name="resourceConstantType"/>
        /// (and of its base classes) under "type/name", and reads the values/*.xml files of
        /// <paramref name="resourcesDirectory"/>.
        /// </summary>
        public static void Register(Type resourceConstantType, string resourcesDirectory)
        {
            lock (_lock)
            {
                for (var type = resourceConstantType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var kind = KindOf(nested.Name);
                        if (kind == null)
                        {
                            continue;
                        }
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                            {
                                continue;
                            }
                            var value = (int)(field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null));
                            AddName(kind, field.Name, value);
                        }
                    }
                }
                if (resourcesDirectory != null)
                {
                    ResourcesDirectory = Path.GetFullPath(resourcesDirectory);
                    ReadValues(ResourcesDirectory);
                    ReadPackageName(ResourcesDirectory);
                }
            }
        }

        /// <summary>The constant registered for the type ("id", "layout", "menu", "string", ...) and name; 0 when unknown.</summary>
        public static int GetId(string type, string name)
        {
            lock (_lock)
            {
                return _byName.TryGetValue(type + "/" + name, out var value) ? value : 0;
            }
        }

        /// <summary>The name registered for a constant (without its type), or null.</summary>
        public static string GetName(int value)
        {
            lock (_lock)
            {
                if (_byValue.TryGetValue(value, out var key))
                {
                    return key.Substring(key.IndexOf('/') + 1);
                }
                return null;
            }
        }

        /// <summary>The value of a values/*.xml entry ("string", "color", "dimen", ...), or null.</summary>
        public static string GetValue(string type, string name)
        {
            lock (_lock)
            {
                return _values.TryGetValue(type + "/" + name, out var value) ? value : null;
            }
        }

        /// <summary>The id named by @+id/name in a layout or menu: the registered constant, or a new one for names R does not know.</summary>
        internal static int GetOrAddId(string name)
        {
            lock (_lock)
            {
                if (_byName.TryGetValue("id/" + name, out var value))
                {
                    return value;
                }
                value = _nextSynthetic++;
                AddName("id", name, value);
                return value;
            }
        }

        internal static string GetResourcePath(string folder, int id)
        {
            string key;
            lock (_lock)
            {
                if (!_byValue.TryGetValue(id, out key) || !key.StartsWith(folder + "/", StringComparison.Ordinal))
                {
                    key = _byName.Where(p => p.Value == id && p.Key.StartsWith(folder + "/", StringComparison.Ordinal)).Select(p => p.Key).FirstOrDefault();
                }
            }
            if (key == null || ResourcesDirectory == null)
            {
                return null;
            }
            var name = key.Substring(folder.Length + 1);
            var dir = Path.Combine(ResourcesDirectory, folder);
            var exact = Path.Combine(dir, name + ".xml");
            if (File.Exists(exact))
            {
                return exact;
            }
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
        }

        /// <summary>A "@type/name" reference or a plain value, followed through values/*.xml.</summary>
        internal static string Resolve(string value)
        {
            for (int depth = 0; depth < 8 && value != null && value.StartsWith("@", StringComparison.Ordinal); depth++)
            {
                if (value.StartsWith("@android:", StringComparison.Ordinal) || value.StartsWith("@null", StringComparison.Ordinal))
                {
                    return null;
                }
                var slash = value.IndexOf('/');
                if (slash < 0)
                {
                    return null;
                }
                var type = value.Substring(1, slash - 1).TrimStart('+');
                value = GetValue(type, value.Substring(slash + 1));
            }
            return value;
        }

        /// <summary>The ARGB value of a color resource; opaque black when unknown.</summary>
        internal static int GetColor(int id)
        {
            var name = GetName(id);
            var value = name == null ? null : Resolve("@color/" + name);
            return ParseColor(value) ?? unchecked((int)0xFF000000);
        }

        internal static int? ParseColor(string value)
        {
            if (value == null || !value.StartsWith("#", StringComparison.Ordinal))
            {
                return null;
            }
            var hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
            {
                return null;
            }
            if (hex.Length == 6)
            {
                argb |= 0xFF000000;
            }
            return unchecked((int)argb);
        }

        static void AddName(string kind, string name, int value)
        {
            var key = kind + "/" + name;
            _byName[key] = value;
            if (!_byValue.ContainsKey(value) || kind == "id")
            {
                _byValue[value] = key;
            }
        }

        static string KindOf(string nestedClassName)
        {
            switch (nestedClassName)
            {
                case "Attribute": return "attr";
                case "Dimension": return "dimen";
                case "Animation": return "anim";
                case "Boolean": return "bool";
                case "Styleable": return null;
                default: return nestedClassName.ToLowerInvariant();
            }
        }

        static void ReadValues(string resourcesDirectory)
        {
            var dir = Path.Combine(resourcesDirectory, "values");
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var element in doc.Root?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null)
                    {
                        continue;
                    }
                    var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                    if (type != null && !element.HasElements)
                    {
                        _values[type + "/" + name] = UnescapeString(element.Value);
                    }
                }
            }
        }

        static void ReadPackageName(string resourcesDirectory)
        {
            var candidates = new[]
            {
                Path.Combine(resourcesDirectory, "AndroidManifest.xml"),
                Path.Combine(resourcesDirectory, "..", "AndroidManifest.xml"),
                Path.Combine(resourcesDirectory, "..", "Properties", "AndroidManifest.xml"),
            };
            foreach (var file in candidates.Where(File.Exists))
            {
                try
                {
                    var package = (string)XDocument.Load(file).Root?.Attribute("package");
                    if (!string.IsNullOrEmpty(package))
                    {
                        PackageName = package;
                        return;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Android string escapes: \n, \t, \', \" and \\ ; surrounding quotes are dropped.</summary>
        internal static string UnescapeString(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }
            return value.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\");
        }
    }

    /// <summary>The framework (android.R.id) ids the stand-in's own windows use.</summary>
    internal static partial class FrameworkIds
    {
        public const int Content = 0x01020002;
        public const int List = 0x0102000a;
        public const int Message = 0x0102000b;
        public const int Title = 0x01020016;
        public const int Button1 = 0x01020019;
        public const int Button2 = 0x0102001a;
        public const int Button3 = 0x0102001b;
        public const int Home = 0x0102002c;
    }
}
