// Stand-in for Mono.Android's Android.App.Activity: base of the app's MainActivity (the screen itself is the MAUI host's).
using Android.Content;

namespace Android.App;

/// <summary>A single screen of the application.</summary>
public class Activity : Context
{
}
