/*
 * Hosts the Forms app on Android as a portrait, single-task activity that NFC tech-discovered
 * intents can also start. OnCreate records the screen density and dp size on the shared App,
 * initializes the plugins, registers the platform services and loads the app. It then starts
 * mobile ads unless the settings report ad-free. NFC intents that arrive later restart a card scan
 * on the main thread and pass the tag to the card reader. Permission and activity results are
 * forwarded to the libraries that handle them, and most lifecycle overrides swallow exceptions
 * from their base calls.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Plugin.PayCards;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace CreditCardReader2.Droid
{
	[Activity(Label = "Contactless Credit Card Reader"
					, Icon = "@mipmap/icon"
					, Theme = "@style/MainTheme"
					, MainLauncher = false
					, ScreenOrientation = ScreenOrientation.Portrait
					, LaunchMode = LaunchMode.SingleTask
					, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]

	[IntentFilter(new[] { NfcAdapter.ActionTechDiscovered }, Categories = new[] { Intent.CategoryDefault })]
	[MetaData(NfcAdapter.ActionTechDiscovered, Resource = "@xml/nfc_tech_filter")]
	public class MainActivity : FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			// These layout resources must be set before base.OnCreate, which inflates the tab bar
			// and toolbar from them.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(savedInstanceState);

			App.Density = Resources.DisplayMetrics.Density;
			// Width and height are stored in dp: 1080 px at density 2.625 gives 411 after
			// truncation.
			App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / App.Density);
			App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / App.Density);

			Popup.Init(this);
			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			Xamarin.Forms.Forms.Init(this, savedInstanceState);
			FormsMaterial.Init(this, savedInstanceState);
			PayCardsRecognizerService.Initialize(this, 1734);
			CrossCurrentActivity.Current.Init(this, savedInstanceState);
			// The fingerprint plugin gets the activity through the current-activity plugin, so
			// that plugin must be initialized on the line above first.
			CrossFingerprint.SetCurrentActivityResolver(() => CrossCurrentActivity.Current.Activity);

			// The services are registered before the App is created, so its startup code can
			// resolve them.
			DependencyService.Register<EncryptionService>();
			DependencyService.Register<CardReader>();
			DependencyService.Register<Settings>();
			
			LoadApplication(new App());

			// Settings resolves only after the registration above; if that lookup or ad setup
			// throws, startup goes on without ads.
			try
			{
				if (!DependencyService.Get<ISettings>(DependencyFetchTarget.GlobalInstance).IsAdFree)
				{
					MobileAds.Initialize(ApplicationContext);
				}
			}
			catch { }
		}

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials gets the permission results so that its pending permission
            // requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);            
        }

		protected override void OnResume()
        {
			try
			{
				base.OnResume();
			}
			catch (Exception) { }
		}

		protected override void OnPause()
        {
            try
            {
                base.OnPause();
            }
            catch { }
        }

		protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
            }
            catch { }
        }

        public override void OnBackPressed()
        {
            // Open popups get the back press first, and the base behavior runs only when no popup
            // takes it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        protected override void OnNewIntent(Intent intent)
        {
            try
            {
                base.OnNewIntent(intent);
                // With single-task launch mode, a tag scanned while the activity exists arrives
                // here instead of creating a new activity.
                if (intent.Action == NfcAdapter.ActionTechDiscovered)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Any running scan is ended first, then a new one starts with the current
                        // scan page as a weakly held callback before the tag is handed over.
                        DependencyService.Get<ICardReader>().EndScan();
                        DependencyService.Get<ICardReader>().BeginScan(new WeakReference<ICreditCardCallback>(ScanPage.Instance));
                        DependencyService.Get<ICardReader>().OnTagDiscovered(intent.GetParcelableExtra(NfcAdapter.ExtraTag) as Tag);
                    });
                }
            }
            catch { }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                PayCardsRecognizerService.OnActivityResult(requestCode, resultCode, data);
            }
            catch { }
        }
    }
}
