// Stand-in for namespaces the app imports but takes nothing from (Android.Text.Method, AndroidX.Lifecycle, ...): each holds one internal marker so that the import resolves; and Android.Resource, the framework's (unused) resource class.
namespace Android
{
    public sealed partial class Resource : Java.Lang.Object
    {
        Resource()
        {
        }
    }
}

namespace Android.Text.Method
{
    internal static partial class NamespaceMarker
    {
    }
}

namespace Android.Gms.Common.Apis
{
    internal static partial class NamespaceMarker
    {
    }
}

namespace AndroidX.Core.Os
{
    internal static partial class NamespaceMarker
    {
    }
}

namespace AndroidX.Lifecycle
{
    internal static partial class NamespaceMarker
    {
    }
}

namespace Google.Android.Material.AppBar
{
    internal static partial class NamespaceMarker
    {
    }
}

namespace Google.Android.Material.Tabs
{
    internal static partial class NamespaceMarker
    {
    }
}
