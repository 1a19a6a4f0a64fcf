// Stand-in for Android starting the app: creates MainActivity on the app's data folder, runs its
// lifecycle as the system does and prints the stand-in screen as text and the stored cards. With
// --tap it holds a card to the phone's NFC, delivering the intent Android would, and prints both
// again. The run ends as when the user leaves the app: paused (which saves) and destroyed.
//
//   AndroidHost <data folder> [--tap <number>,<MM/yy>,<name>,<label>]
using System;
using System.IO;
using Android.App;
using AndroidStandIn;
using CreditCardReader2.Droid;
using CreditCardReader2.Interfaces;
using Xamarin.Forms;

if (args.Length != 1 && !(args.Length == 3 && args[1] == "--tap"))
{
    Console.Error.WriteLine("usage: AndroidHost <data folder> [--tap <number>,<MM/yy>,<name>,<label>]");
    return 2;
}

Phone.Reset(Path.GetFullPath(args[0]));
var system = new Instrumentation();
var activity = new MainActivity();
system.CallActivityOnCreate(activity, null);
system.CallActivityOnStart(activity);
system.CallActivityOnResume(activity);
Show();

if (args.Length == 3)
{
    var card = args[2].Split(',');
    Console.WriteLine($"== card tapped: {card[0]} ==");
    system.CallActivityOnNewIntent(activity, new ContactlessCard(card[0], card[1], card[2], card[3]).Tap());
    Show();
}

system.CallActivityOnPause(activity);
system.CallActivityOnDestroy(activity);
return 0;

static void Show()
{
    Console.Write(Screen.Dump());
    Console.WriteLine("== stored cards ==");
    foreach (var stored in DependencyService.Get<ISettings>().History)
        Console.WriteLine($"{stored.Number} {stored.ExpDate} {stored.Name} {stored.Desc}");
}
