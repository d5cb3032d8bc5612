// Stand-in for Mono.Android's Android.App.Application: the application object and its static Application.Context.
using Android.Content;

namespace Android.App;

/// <summary>Base class of the application object.</summary>
public class Application : Context
{
    private static Application? s_current;

    /// <summary>Creates the application object; the first one created is the application's context.</summary>
    public Application()
    {
        Interlocked.CompareExchange(ref s_current, this, null);
    }

    /// <summary>Called when the application starts, before any of its activities or services is created.</summary>
    public virtual void OnCreate()
    {
    }

    /// <summary>The application's context: the first Application created, made on first use if none was.</summary>
    public static Context Context
    {
        get
        {
            if (s_current is null)
            {
                _ = new Application();
            }
            return s_current!;
        }
    }
}
