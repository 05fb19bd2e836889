/*
 * Acts as the launcher activity. It stores the "notId" intent extra in a static field for
 * MainActivity to read. On every resume it starts a task that waits 200 ms and then opens
 * MainActivity. NoHistory keeps it off the back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Snippets;
using System.Threading.Tasks;

namespace TordeNo
{
   [Activity(Theme = "@style/Theme.Splash",
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Landscape
        ,NoHistory=true
        )]
public class SplashScreen : Activity
    {
        /// <summary>
        /// -2 until OnCreate runs; -1 when the launching intent has no "notId" extra.
        /// </summary>
        public static int notificationID = -2;
    protected override void OnCreate(Bundle bundle)
    {
            base.OnCreate(bundle);
            notificationID = Intent.GetIntExtra("notId", -1);
    }

    protected override void OnResume()
    {
        base.OnResume();

        // Start the game after a short delay
        Task startupWork = new Task(() => 
            { 
                SimulateStartup();
            });
        startupWork.Start();
    }

    // Waits behind the splash screen and then opens the game activity
    private async void SimulateStartup()
    { 
        // The delay keeps the splash theme on screen briefly before the game activity opens.
        await Task.Delay(200);
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
    }
    }
}
