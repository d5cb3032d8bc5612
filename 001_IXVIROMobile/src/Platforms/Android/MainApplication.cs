// The app's Android application class (MAUI Android template shape), on the Android.App.Application stand-in of stubs/Mono.Android; it names the notification channel of the location service.
namespace IXVIRO.Mobile;

/// <summary>The Android application object.</summary>
public class MainApplication : Android.App.Application
{
    /// <summary>The notification channel ForeService posts its foreground notification to.</summary>
    public const string ChannelId = "ixviro_location";
}
