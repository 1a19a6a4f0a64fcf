/*
 * Shows the shared ad view control as a native smart-banner ad on Android. When an element first
 * attaches, its height request is set from the screen's height band, or to zero when the settings
 * report ad-free, and a native ad view is created for it. A later change to the AdUnitId property
 * replaces that ad view with a new one. Ads are requested unless the settings report ad-free, and
 * any exception from the settings lookup or the ad load is swallowed.
 */
using CreditCardReader.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Controls = CreditCardReader2.Controls;
using Android.Gms.Ads;

[assembly: ExportRenderer(typeof(Controls.AdMobView), typeof(AdMobViewRenderer))]
namespace CreditCardReader.Droid.Renderers
{
    public class AdMobViewRenderer : ViewRenderer<Controls.AdMobView, AdView>
    {
		public AdMobViewRenderer()
        {
        }

		protected override void OnElementChanged(ElementChangedEventArgs<Controls.AdMobView> e)
        {
            base.OnElementChanged(e);

            // Only the first attach builds the control; a later element swap keeps the existing ad
            // view.
            if (e.NewElement != null && Control == null)
            {
                // The height goes on the shared element, so the Forms layout reserves exactly the
                // banner's dp height.
                e.NewElement.HeightRequest = GetSmartBannerDpHeight();
                SetNativeControl(CreateAdView());
            }
        }

        private int GetSmartBannerDpHeight() // in dp
        {
            try
            {
                // If the settings lookup throws, the empty catch falls through and a banner height
                // is still computed.
                if (DependencyService.Get<CreditCardReader2.Interfaces.ISettings>(DependencyFetchTarget.GlobalInstance).IsAdFree)
                {
                    return 0;
                }
            }
            catch { }

            // Pixels divided by density gives dp: 1920 px at density 3.0 is 640 dp, which falls in
            // the 50 dp band.
            var screenHeightDp = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;

            if (screenHeightDp <= 400)
            {
                return 32;
            }
            else if (screenHeightDp > 400 && screenHeightDp <= 720)
            {
                return 50;
            }

            // >= 720
            return 90;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "AdUnitId")
            {
                // A native ad view takes its unit id only once, so a bound value that changes after
                // creation gets a new ad view with that id.
                SetNativeControl(CreateAdView());
            }
        }

        private AdView CreateAdView()
        {
            var adView = new AdView(this.Context)
            {
                AdSize = AdSize.SmartBanner,
                AdUnitId = Element.AdUnitId,
                LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
            };

            try
            {
                if (DependencyService.Get<CreditCardReader2.Interfaces.ISettings>(DependencyFetchTarget.GlobalInstance).IsAdFree)
                {
                    // Ad-free still returns an ad view with no request loaded, so the renderer
                    // always gets a native control.
                    return adView;
                }
            }
            catch { }

            // A failure while building or loading the request is swallowed, and the view is
            // returned with no ad.
            try
            {
                var requestBuilder = new AdRequest.Builder();
                adView.LoadAd(requestBuilder.Build());
            }
            catch { }

            return adView;
        }
    }
}
