// Stand-in for TinyMVVM (not served here): a namespace that current Evrelor files name in an
// unused `using TinyMvvm;` (Models/Cerfa15497.cs, Models/LinkIssueEquipment.cs,
// Views/SystemSettings/SettingsPage.xaml.cs). A namespace only exists in an assembly through a
// type, hence the empty internal marker.

namespace TinyMvvm
{
    internal static class NamespaceMarker
    {
    }
}
