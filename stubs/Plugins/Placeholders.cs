// Stand-in for namespaces of packages not served here that Evrelor's files name in a `using` but
// take nothing from (Acr infrastructure, DLToolkit, AppCenter Crashes, Plugin.Geolocator,
// Plugin.LocalNotification(s), Plugin.SimpleAudioPlayer, TinyMessenger, XamStorage, Syncfusion's
// C#-only libraries): each namespace exists through one internal marker type, so
// nothing becomes visible to the importing files.

namespace Acr.UserDialogs.Infrastructure
{
    static class NamespaceMarker
    {
    }
}

namespace DLToolkit.Forms.Controls
{
    static class NamespaceMarker
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    static class NamespaceMarker
    {
    }
}

namespace Plugin.Geolocator
{
    static class NamespaceMarker
    {
    }
}

namespace Plugin.Geolocator.Abstractions
{
    static class NamespaceMarker
    {
    }
}

namespace Plugin.LocalNotification
{
    static class NamespaceMarker
    {
    }
}

namespace Plugin.LocalNotifications
{
    static class NamespaceMarker
    {
    }
}

namespace Plugin.SimpleAudioPlayer
{
    static class NamespaceMarker
    {
    }
}

namespace TinyMessenger
{
    static class NamespaceMarker
    {
    }
}

namespace XamStorage
{
    static class NamespaceMarker
    {
    }
}

namespace XamStorage.FileSystem
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.DataSource
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.DataSource.Extensions
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Licensing
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.SfBarcode.XForms
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.XForms.Buttons
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.XForms.ComboBox
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.XForms.DataForm
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.XForms.ImageEditor
{
    static class NamespaceMarker
    {
    }
}

namespace Syncfusion.XForms.MaskedEdit
{
    static class NamespaceMarker
    {
    }
}
