// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class CollectionExtensions
{
    /// <summary>Copies a sequence into a new ObservableCollection, keeping its order.</summary>
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection)
    {
        ArgumentNullException.ThrowIfNull(collection);
        return new ObservableCollection<T>(collection);
    }
}
