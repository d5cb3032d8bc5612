// Stand-in for Mono.Android's Java.Lang.Object: the base of every Android peer type (the app's LocationService derives from it); off-device there is no Java object behind it.
namespace Java.Lang;

/// <summary>Base class of the Android types; holds no Java peer here.</summary>
public class Object
{
}
