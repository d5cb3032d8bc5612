// Stand-in for Mono.Android's Android.App.Activity: base of the app's MainActivity (the screen itself is the MAUI host's).
using Android.Content;
using Android.OS;

namespace Android.App;

/// <summary>A single screen of the application.</summary>
public class Activity : Context
{
    /// <summary>Called when the activity is created.</summary>
    protected virtual void OnCreate(Bundle? savedInstanceState)
    {
    }

    /// <summary>Seam for the phone stand-in, which launches the activity as Android does: OnCreate is called.</summary>
    public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);
}
