// The app's Android launcher activity (MAUI Android template shape), on the Android.App.Activity stand-in of stubs/Mono.Android.
namespace IXVIRO.Mobile;

/// <summary>The activity Android starts; ForeService's notification opens it when tapped.</summary>
public class MainActivity : Android.App.Activity
{
}
