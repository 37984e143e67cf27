// The phone's part, from the command line: it pairs a stand-in HC-06, starts the app's launcher activity (create,
// resume), taps the button whose text is each argument ("pause" and "resume" send the app to the background and back),
// then prints what the HC-06 received and what the Connect button reads.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Bluetooth;
using Android.Views;
using Android.Widget;
using Zero.Android.RadioUi;

var hc06 = new BluetoothDevice("HC-06");
BluetoothAdapter.DefaultAdapter.BondedDevices.Add(hc06);
// Single throws unless exactly one class in the app's assembly is marked MainLauncher.
var launcher = typeof(Resource).Assembly.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
var activity = (Activity)Activator.CreateInstance(launcher);
activity.PerformCreate(null);
activity.PerformResume();
// Ids with no view give null and are dropped by OfType, as are views other than buttons.
var buttons = typeof(Resource.Id).GetFields().Select(field => activity.FindViewById<View>((int)field.GetValue(null))).OfType<Button>().ToList();
var paused = false;
foreach (var arg in args)
{
    // A second "pause" is reported as not tapped; "resume" while in the foreground is looked up as
    // button text.
    if (arg == "pause" && !paused)
    {
        activity.PerformPause();
        paused = true;
    }
    else if (arg == "resume" && paused)
    {
        activity.PerformResume();
        paused = false;
    }
    else if (paused)
    {
        Console.Error.WriteLine($"\"{arg}\" not tapped: the app is in the background");
    }
    else if (buttons.FirstOrDefault(button => button.Text == arg) is Button button)
    {
        button.PerformClick();
    }
    else
    {
        Console.Error.WriteLine($"\"{arg}\" not tapped: no button reads that");
    }
}
Console.WriteLine("HC-06 received: " + string.Join(" ", hc06.Received));
Console.WriteLine("Connect button: " + activity.FindViewById<Button>(Resource.Id.btnConnect).Text);
