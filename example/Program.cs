// The start: does Android's part and no more. It builds the launch intent, with the extras that a tapped push
// notification gives (arguments NAME=VALUE, e.g. ExecCode=a:ForceLogout HailId=42), starts SplashScreenActivity and
// runs the main loop, reading the user's commands from the terminal, until quit.
using System;
using Android.App;
using Android.Content;
using PeldaRix.Driver.Droid;
using Xamarin.Forms.Platform.Android;

var launch = new Intent(Application.Context, typeof(SplashScreenActivity))
    .SetAction(Intent.ActionMain)
    .AddCategory(Intent.CategoryLauncher);
foreach (string arg in args)
{
    string[] extra = arg.Split('=', 2);
    if (extra.Length == 2) launch.PutExtra(extra[0], extra[1]);
}

HeadlessPlatform.Run(() => Application.Context.StartActivity(launch), Console.In);
