using Android.Content;
using Android.OS;
using CommunityToolkit.Mvvm.Messaging;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Services;

namespace IXVIRO.Mobile;

/// <summary>
/// The activity Android starts; ForeService's notification opens it when tapped. While location
/// updates are requested (LocationService's MessageData), it keeps ForeService running in the
/// foreground with the message as the notification's text.
/// </summary>
public class MainActivity : Android.App.Activity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        WeakReferenceMessenger.Default.Register<MainActivity, MessageData>(this, static (activity, message) =>
        {
            var intent = new Intent(activity, typeof(ForeService));
            if (message.Start)
            {
                activity.StartForegroundService(intent.PutExtra("inputExtra", message.Message));
            }
            else
            {
                activity.StopService(intent);
            }
        });
    }
}
