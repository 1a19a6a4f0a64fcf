using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using AndroidStandIn;
using CreditCardReader2.Droid;
using CreditCardReader2.Interfaces;
using FormsPinView.Core;
using Plugin.Fingerprint;
using Plugin.InAppBilling;
using Plugin.PayCards;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CreditCardReader2.Tests
{
    /// <summary>
    /// Starts the app on the stand-in phone as Android does, on a data folder of its own, and acts
    /// on the screen as a person would.
    /// </summary>
    sealed class AppRun : IDisposable
    {
        readonly Instrumentation system = new Instrumentation();
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "ccr-tests", Guid.NewGuid().ToString());

        public MainActivity Activity { get; private set; }

        public AppRun()
        {
            CrossInAppBilling.ClearPurchases();
            CrossFingerprint.Enrolled = false;
            CrossPayCards.CardInFrontOfCamera = null;
            Phone.NfcEnabled = true;
            Start();
        }

        public ISettings Settings => DependencyService.Get<ISettings>();
        public Page Top => Screen.Top;
        public string Text => Screen.Dump();
        public Alert Alert => Screen.Alerts.Single();

        /// <summary>
        /// Leaves the app (paused, which saves) and starts it again on the same data; a killed
        /// app, as when the phone turns off, is not paused first.
        /// </summary>
        public void Restart(bool killed = false)
        {
            if (!killed)
            {
                system.CallActivityOnPause(Activity);
                system.CallActivityOnDestroy(Activity);
            }
            Start();
        }

        void Start()
        {
            Phone.Reset(dataDir);
            Activity = new MainActivity();
            system.CallActivityOnCreate(Activity, null);
            system.CallActivityOnStart(Activity);
            system.CallActivityOnResume(Activity);
        }

        public void TapCard(ContactlessCard card) => system.CallActivityOnNewIntent(Activity, card.Tap());

        public void Tab(string title)
        {
            var shell = (Shell)Screen.Main;
            // As a tap on the tab bar does on Android.
            ((IShellItemController)shell.CurrentItem).ProposeSection(shell.CurrentItem.Items.Single(section => section.Title == title));
        }

        public IEnumerable<T> All<T>(Element root = null) where T : Element
        {
            var element = root ?? Top;
            var self = element is T match ? new[] { match } : Enumerable.Empty<T>();
            return self.Concat(((IElementController)element).LogicalChildren.SelectMany(All<T>));
        }

        public void Click(string text)
        {
            var button = All<Button>().Single(b => b.Text == text && b.IsVisible);
            Assert.True(button.IsEnabled, text + " is disabled");
            ((IButtonController)button).SendClicked();
        }

        /// <summary>
        /// Taps the label or image with the text or file name: its nearest tappable container
        /// takes the tap.
        /// </summary>
        public void Tap(string text, int index = 0)
        {
            Element element = All<View>().Where(v => (v as Label)?.Text == text || (v.GetType().GetProperty("Source")?.GetValue(v) as FileImageSource)?.File == text).ElementAt(index);
            while (!(element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                element = element.Parent;
            ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped((View)element);
        }

        public void Type(string placeholder, string text) => All<Entry>().Single(e => e.Placeholder == placeholder).Text = text;

        /// <summary>
        /// Flips the switch beside the label.
        /// </summary>
        public void Toggle(string label)
        {
            var toggle = All<Label>().Where(l => l.Text == label).Select(l => ((Layout<View>)l.Parent).Children.OfType<Switch>().SingleOrDefault()).Single(s => s != null);
            toggle.IsToggled = !toggle.IsToggled;
        }

        /// <summary>
        /// Presses the keypad's keys through their native buttons, as a finger would.
        /// </summary>
        public void KeyPin(string digits)
        {
            foreach (var digit in digits)
            {
                var key = All<PinItemView>().Single(k => k.Text == digit.ToString());
                var renderer = (ViewRenderer<PinItemView, Android.Views.View>)Xamarin.Forms.Platform.Android.Platform.GetRenderer(key);
                ((Android.Views.ViewGroup)renderer.Control).GetChildAt(0).PerformClick();
            }
        }

        public void Back() => Activity.OnBackPressed();

        public void Dispose()
        {
            if (Directory.Exists(dataDir))
                Directory.Delete(dataDir, true);
        }
    }
}
