// Stand-in for Mono.Android's Android.OS.Bundle: the key/value extras Android hands to callbacks (the app only receives it, in ILocationListener.OnStatusChanged and Activity.OnCreate).
namespace Android.OS;

/// <summary>A set of extras passed with a callback; none are read by the app.</summary>
public sealed class Bundle : Java.Lang.Object
{
}
