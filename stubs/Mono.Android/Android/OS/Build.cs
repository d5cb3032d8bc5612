// Stand-in for Mono.Android's Android.OS.Build.VERSION and BuildVersionCodes: the Android version the app runs on.
namespace Android.OS;

/// <summary>Information about the device build.</summary>
public class Build : Java.Lang.Object
{
    /// <summary>The Android version.</summary>
    public class VERSION : Java.Lang.Object
    {
        /// <summary>
        /// The API level of the stand-in phone: 34 (Android 14), the first level above Tiramisu,
        /// where a foreground service also names its type.
        /// </summary>
        public static BuildVersionCodes SdkInt => (BuildVersionCodes)34;
    }
}

/// <summary>Android API levels by name.</summary>
public enum BuildVersionCodes
{
    /// <summary>Android 13, API level 33.</summary>
    Tiramisu = 33,
}
