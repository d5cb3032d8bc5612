// Stand-in for Mono.Android's Android.Text namespace: the app's PictureUploadPage had `using Android.Text;` without using any of its types, so the namespace only has to exist.
namespace Android.Text;

/// <summary>Gives the namespace Android.Text a type, so `using Android.Text;` resolves; not usable outside this assembly.</summary>
internal static class TextNamespace
{
}
