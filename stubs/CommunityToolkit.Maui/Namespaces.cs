// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
// The app names these namespaces in usings (MainPage: .Storage, TechnicianEventsPage: .Views)
// without using a type from them; one internal type each makes the namespace exist.

namespace CommunityToolkit.Maui.Storage
{
    internal static class NamespacePlaceholder { }
}

namespace CommunityToolkit.Maui.Views
{
    internal static class NamespacePlaceholder { }
}
