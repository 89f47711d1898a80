// Stand-in for Android's layout and menu inflation: builds view trees and menus from the app's layout/menu XML found through ResourceRegistry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// The attributes of one layout element, keyed "android:NAME", "app:NAME" or "NAME".
    /// Views read them in their constructors, as on a phone.
    /// </summary>
    internal sealed partial class LayoutAttributes : Java.Lang.Object, IAttributeSet
    {
        const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        const string AppNamespacePrefix = "http://schemas.android.com/apk/res";
        const string ToolsNamespace = "http://schemas.android.com/tools";

        readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.Ordinal);

        public LayoutAttributes(XElement element)
        {
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                var ns = attribute.Name.NamespaceName;
                string key;
                if (ns.Length == 0)
                {
                    key = attribute.Name.LocalName;
                }
                else if (ns == AndroidNamespace)
                {
                    key = "android:" + attribute.Name.LocalName;
                }
                else if (ns == ToolsNamespace)
                {
                    continue;
                }
                else if (ns.StartsWith(AppNamespacePrefix, StringComparison.Ordinal))
                {
                    key = "app:" + attribute.Name.LocalName;
                }
                else
                {
                    continue;
                }
                _values[key] = attribute.Value;
            }
        }

        public string Get(string name)
        {
            return _values.TryGetValue(name, out var value) ? value : null;
        }

        public bool Has(string name) => _values.ContainsKey(name);

        /// <summary>@+id/name, @id/name or @android:id/name.</summary>
        public int GetId(string name, int defaultValue)
        {
            var value = Get(name);
            if (value == null)
            {
                return defaultValue;
            }
            if (value.StartsWith("@android:id/", StringComparison.Ordinal))
            {
                return ResourceRegistry.GetOrAddId("android:" + value.Substring("@android:id/".Length));
            }
            var slash = value.IndexOf('/');
            if (value.StartsWith("@", StringComparison.Ordinal) && slash > 0)
            {
                return ResourceRegistry.GetOrAddId(value.Substring(slash + 1));
            }
            return defaultValue;
        }

        /// <summary>The constant of a @type/name reference (layout, drawable, menu...), 0 when unknown.</summary>
        public int GetResourceId(string name)
        {
            var value = Get(name);
            if (value == null || !value.StartsWith("@", StringComparison.Ordinal) || value.StartsWith("@android:", StringComparison.Ordinal))
            {
                return 0;
            }
            var slash = value.IndexOf('/');
            return slash < 0 ? 0 : ResourceRegistry.GetId(value.Substring(1, slash - 1).TrimStart('+'), value.Substring(slash + 1));
        }

        /// <summary>A literal text, or a @string resource; null when neither is known.</summary>
        public string GetText(string name)
        {
            var value = Get(name);
            if (value == null || value.StartsWith("?", StringComparison.Ordinal))
            {
                return null;
            }
            // A ?attr theme reference gives null in this stub, whereas Android resolves it against
            // the current theme.
            return value.StartsWith("@", StringComparison.Ordinal) ? ResourceRegistry.Resolve(value) : ResourceRegistry.UnescapeString(value);
        }

        public bool GetBool(string name, bool defaultValue)
        {
            var value = ResourceRegistry.Resolve(Get(name));
            return value == "true" ? true : value == "false" ? false : defaultValue;
        }

        public int GetInt(string name, int defaultValue)
        {
            var value = ResourceRegistry.Resolve(Get(name));
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        }

        public float GetFloat(string name, float defaultValue)
        {
            var value = ResourceRegistry.Resolve(Get(name));
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        }

        /// <summary>A dimension in pixels: 12dp, 12dip, 12sp, 12px or a @dimen resource.</summary>
        public int GetDimension(string name, int defaultValue)
        {
            return ParseDimension(ResourceRegistry.Resolve(Get(name))) ?? defaultValue;
        }

        /// <summary>match_parent / fill_parent (-1), wrap_content (-2) or a dimension; wrap_content when missing.</summary>
        public int GetLayoutSize(string name)
        {
            var value = ResourceRegistry.Resolve(Get(name));
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                case null:
                case "wrap_content":
                    // A missing size falls back to wrap_content here; Android's inflater throws
                    // when layout_width or layout_height is absent.
                    return ViewGroup.LayoutParams.WrapContent;
                default:
                    return ParseDimension(value) ?? ViewGroup.LayoutParams.WrapContent;
            }
        }

        static int? ParseDimension(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            var units = new[] { "dip", "dp", "sp", "px", "pt", "mm", "in" };
            var unit = units.FirstOrDefault(u => value.EndsWith(u, StringComparison.Ordinal));
            var number = unit == null ? value : value.Substring(0, value.Length - unit.Length);
            if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
            {
                return null;
            }
            float density = Resources.System.DisplayMetrics.Density;
            switch (unit)
            {
                case "dip":
                case "dp":
                // sp is scaled by density alone, so the user's font scale is ignored, unlike
                // Android, which uses the scaled density.
                case "sp":
                    f *= density;
                    break;
                // Android converts pt, mm and in with the screen's xdpi; this stub uses density ×
                // 160 instead, so 12pt at density 2 gives 12 × 2 × 160 / 72 ≈ 53.3, rounded to 53.
                case "pt":
                    f *= density * 160f / 72f;
                    break;
                case "mm":
                    f *= density * 160f / 25.4f;
                    break;
                case "in":
                    f *= density * 160f;
                    break;
            }
            // Math.Round sends halves to the even neighbour (2.5 → 2), where Android's pixel-size
            // conversion rounds them up (→ 3).
            return (int)System.Math.Round(f);
        }
    }

    /// <summary>The layout inflater's engine: XML element names become view types, attributes go to the views' constructors.</summary>
    internal static partial class LayoutXml
    {
        static readonly ConcurrentDictionary<string, XElement> _documents = new ConcurrentDictionary<string, XElement>();
        static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();
        static readonly object _mapLock = new object();
        static Dictionary<string, Type> _javaNames;
        static Dictionary<string, Type> _managedNames;
        static int _assemblyCount;

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var element = Load("layout", resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    // Android throws InflateException with this message; the stub throws
                    // InvalidOperationException.
                    throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(context, element, root);
                return root;
            }
            var attrs = new LayoutAttributes(element);
            var view = CreateView(context, element, attrs);
            ViewGroup.LayoutParams layoutParams = null;
            if (root != null)
            {
                layoutParams = root.StandInGenerateLayoutParams(attrs);
                if (!attachToRoot)
                {
                    view.LayoutParameters = layoutParams;
                }
            }
            InflateChildren(context, element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, -1, layoutParams);
                return root;
            }
            return view;
        }

        /// <summary>The root element of a layout or menu file.</summary>
        public static XElement Load(string folder, int resource)
        {
            var path = ResourceRegistry.GetResourcePath(folder, resource);
            if (path == null)
            {
                throw new InvalidOperationException(
                    "No " + folder + " file for resource 0x" + resource.ToString("x8") + " (" + (ResourceRegistry.GetName(resource) ?? "unregistered") + "): register the app's resources with ResourceRegistry.Register.");
            }
            return _documents.GetOrAdd(path, p => XDocument.Load(p).Root);
        }

        static void InflateChildren(Context context, XElement parentElement, View parent)
        {
            foreach (var element in parentElement.Elements())
            {
                switch (element.Name.LocalName)
                {
                    // Skipped in this stub; Android gives focus to the parent for requestFocus and
                    // sets a keyed tag on the parent for tag.
                    case "requestFocus":
                    case "tag":
                        continue;
                    case "include":
                        InflateInclude(context, element, parent);
                        continue;
                    case "merge":
                        throw new InvalidOperationException("<merge /> must be the root element");
                }
                var group = parent as ViewGroup;
                if (group == null)
                {
                    // Android's inflater fails on a child under a non-ViewGroup parent; the stub
                    // drops the element and logs it.
                    StandInLog.Add("layout", "<" + element.Name.LocalName + "> dropped: its parent " + parent.GetType().Name + " is not a ViewGroup");
                    continue;
                }
                var attrs = new LayoutAttributes(element);
                if (element.Name.LocalName == "fragment")
                {
                    InflateFragment(context, element, attrs, group);
                    continue;
                }
                var view = CreateView(context, element, attrs);
                var layoutParams = group.StandInGenerateLayoutParams(attrs);
                InflateChildren(context, element, view);
                group.AddView(view, -1, layoutParams);
            }
        }

        static void InflateInclude(Context context, XElement include, View parent)
        {
            var group = parent as ViewGroup ?? throw new InvalidOperationException("<include /> can only be used inside of a ViewGroup");
            var includeAttrs = new LayoutAttributes(include);
            int layout = includeAttrs.GetResourceId("layout");
            var element = Load("layout", layout);
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(context, element, group);
                return;
            }
            var attrs = new LayoutAttributes(element);
            var view = CreateView(context, element, attrs);
            // Only layout_width on the include decides here; Android tries the include's width and
            // height first and falls back to the included root's when either is missing.
            var layoutParams = group.StandInGenerateLayoutParams(includeAttrs.Has("android:layout_width") ? includeAttrs : attrs);
            InflateChildren(context, element, view);
            view.Id = includeAttrs.GetId("android:id", view.Id);
            switch (includeAttrs.Get("android:visibility"))
            {
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
            }
            group.AddView(view, -1, layoutParams);
        }

        /// <summary>A &lt;fragment&gt; becomes a frame holding the fragment's view, added at once to the activity.</summary>
        static void InflateFragment(Context context, XElement element, LayoutAttributes attrs, ViewGroup group)
        {
            var frame = new FrameLayout(context, attrs);
            group.AddView(frame, -1, group.StandInGenerateLayoutParams(attrs));
            var name = attrs.Get("android:name") ?? attrs.Get("class");
            var type = name == null ? null : FindManagedType(name, typeof(AndroidX.Fragment.App.Fragment));
            if (type == null)
            {
                // An unknown fragment class is only logged here, whereas Android fails inflation.
                StandInLog.Add("layout", "<fragment> " + name + ": no such fragment class");
                return;
            }
            // nonPublic lets a fragment without a public parameterless constructor be created,
            // which Android's fragment instantiation rejects.
            var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(type, nonPublic: true);
            AndroidX.Fragment.App.FragmentManager.StandInAddStatic(context, fragment, frame);
        }

        static View CreateView(Context context, XElement element, LayoutAttributes attrs)
        {
            var tag = element.Name.LocalName == "view" ? (string)element.Attribute("class") ?? "View" : element.Name.LocalName;
            var type = ResolveType(tag, element.HasElements);
            var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                if (withAttrs != null)
                {
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                }
                var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null)
                    ?? throw new InvalidOperationException(type.FullName + " has no (Context, IAttributeSet) constructor");
                // Falling back to the Context-only constructor differs from Android, which fails
                // inflation when a view lacks the (Context, AttributeSet) constructor.
                var view = (View)plain.Invoke(new object[] { context });
                view.StandInApplyViewAttributes(attrs);
                return view;
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // The view constructor's exception is rethrown as itself, whereas Android wraps it
                // in an InflateException.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// android.widget / android.view names, Java names of [Register]ed view classes, the app's
        /// views by managed full name (any case), then a look-alike stand-in for library views
        /// the stand-in does not have (noted once in StandInLog as "layout").
        /// </summary>
        static Type ResolveType(string tag, bool hasChildren)
        {
            return _types.GetOrAdd(tag + (hasChildren ? "+" : string.Empty), _ =>
            {
                var type = Lookup(tag);
                if (type != null)
                {
                    return type;
                }
                var simple = tag.Substring(tag.LastIndexOf('.') + 1);
                foreach (var prefix in new[] { "AppCompat", "Material" })
                {
                    if (simple.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        type = Lookup(simple.Substring(prefix.Length));
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
                if (simple.EndsWith("RecyclerView", StringComparison.Ordinal) || simple.EndsWith("CardStackView", StringComparison.Ordinal))
                {
                    type = typeof(AndroidX.RecyclerView.Widget.RecyclerView);
                }
                else if (simple.EndsWith("EditText", StringComparison.Ordinal))
                {
                    type = typeof(EditText);
                }
                else if (simple.EndsWith("TextView", StringComparison.Ordinal))
                {
                    type = typeof(TextView);
                }
                else if (simple.EndsWith("ImageView", StringComparison.Ordinal))
                {
                    type = typeof(ImageView);
                }
                else if (simple.EndsWith("Button", StringComparison.Ordinal))
                {
                    type = typeof(Button);
                }
                else if (hasChildren || simple.EndsWith("Layout", StringComparison.Ordinal) || simple.EndsWith("View", StringComparison.Ordinal))
                {
                    type = typeof(FrameLayout);
                }
                else
                {
                    type = typeof(View);
                }
                // Android fails inflation on a class it cannot find instead of substituting a
                // look-alike.
                StandInLog.Add("layout", "no view class for <" + tag + ">: inflated as " + type.Name);
                return type;
            });
        }

        static Type Lookup(string tag)
        {
            if (tag.IndexOf('.') < 0)
            {
                return FindJavaName("android.widget." + tag) ?? FindJavaName("android.view." + tag) ?? FindJavaName("android.webkit." + tag);
            }
            return FindJavaName(tag) ?? FindManagedType(tag, typeof(View));
        }

        static Type FindJavaName(string javaName)
        {
            BuildMaps();
            lock (_mapLock)
            {
                return _javaNames.TryGetValue(javaName, out var type) ? type : null;
            }
        }

        static Type FindManagedType(string fullName, Type baseType)
        {
            BuildMaps();
            lock (_mapLock)
            {
                return _managedNames.TryGetValue(fullName.ToLowerInvariant(), out var type) && baseType.IsAssignableFrom(type) ? type : null;
            }
        }

        static void BuildMaps()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            lock (_mapLock)
            {
                if (_javaNames != null && assemblies.Length == _assemblyCount)
                {
                    return;
                }
                _assemblyCount = assemblies.Length;
                _javaNames = new Dictionary<string, Type>(StringComparer.Ordinal);
                _managedNames = new Dictionary<string, Type>(StringComparer.Ordinal);
                var stub = typeof(View).Assembly;
                foreach (var assembly in assemblies)
                {
                    if (assembly.IsDynamic || assembly != stub && !assembly.GetReferencedAssemblies().Any(a => a.Name == stub.GetName().Name))
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types)
                    {
                        if (type.IsAbstract || type.FullName == null
                            || !(typeof(View).IsAssignableFrom(type) || typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(type)))
                        {
                            continue;
                        }
                        _managedNames[type.FullName.Replace('+', '.').ToLowerInvariant()] = type;
                        var register = type.GetCustomAttribute<RegisterAttribute>(inherit: false);
                        if (register?.Name != null)
                        {
                            var key = JavaName(register.Name);
                            if (!_javaNames.ContainsKey(key) || type.Assembly == typeof(View).Assembly)
                            {
                                _javaNames[key] = type;
                            }
                        }
                    }
                }
            }
        }

        static string JavaName(string registered) => registered.Replace('/', '.').Replace('$', '.');
    }

    /// <summary>Menu XML: items (with groups and sub-menus) go into a StandInMenu.</summary>
    internal static partial class MenuXml
    {
        public static void Inflate(int menuRes, StandInMenu menu)
        {
            AddItems(LayoutXml.Load("menu", menuRes), menu, groupVisible: true, groupEnabled: true);
        }

        static void AddItems(XElement parent, StandInMenu menu, bool groupVisible, bool groupEnabled)
        {
            foreach (var element in parent.Elements())
            {
                var attrs = new LayoutAttributes(element);
                switch (element.Name.LocalName)
                {
                    case "group":
                        AddItems(element, menu, groupVisible && attrs.GetBool("android:visible", true), groupEnabled && attrs.GetBool("android:enabled", true));
                        break;
                    case "item":
                        // Only id, title, visible and enabled are read; icon, showAsAction,
                        // checkable, order and other item attributes are ignored, unlike Android's
                        // MenuInflater.
                        var item = menu.StandInAdd(attrs.GetId("android:id", 0), attrs.GetText("android:title"));
                        item.SetVisible(groupVisible && attrs.GetBool("android:visible", true));
                        item.SetEnabled(groupEnabled && attrs.GetBool("android:enabled", true));
                        var sub = element.Element(element.Name.Namespace + "menu") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "menu");
                        if (sub != null)
                        {
                            AddItems(sub, item.StandInSubMenu, true, true);
                        }
                        break;
                }
            }
        }
    }
}
