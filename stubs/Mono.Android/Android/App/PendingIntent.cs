// Stand-in for Mono.Android's Android.App.PendingIntent and PendingIntentFlags: an intent handed to another party (the notification) to start an activity later.
using Android.Content;

namespace Android.App;

/// <summary>A token for an intent that someone else may send on the app's behalf.</summary>
public sealed class PendingIntent : Java.Lang.Object
{
    private PendingIntent()
    {
    }

    /// <summary>A pending intent that starts the activity named by <paramref name="intent"/>.</summary>
    public static PendingIntent? GetActivity(Context? context, int requestCode, Intent intent, PendingIntentFlags flags)
    {
        ArgumentNullException.ThrowIfNull(context);
        ArgumentNullException.ThrowIfNull(intent);
        return new PendingIntent();
    }
}

/// <summary>Flags of PendingIntent (Android's FLAG_* values).</summary>
[Flags]
public enum PendingIntentFlags
{
    /// <summary>The pending intent cannot be changed by whoever sends it.</summary>
    Immutable = 67108864,
}
