// Stand-in for Mono.Android's Android.OS.IBinder: the channel a bound service returns from OnBind (the app's ForeService returns none).
namespace Android.OS;

/// <summary>Interface to a bound service.</summary>
public interface IBinder
{
}
