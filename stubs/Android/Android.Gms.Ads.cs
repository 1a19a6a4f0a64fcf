// Stand-in for Android.Gms.Ads (Google Play Services Ads). No ad network is reached: the phone
// records that the SDK was started and each ad request with its unit id.
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context)
        {
            Phone.MobileAdsStarted = true;
        }
    }

    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        string adUnitId;

        public AdSize AdSize { get; set; }

        /// <summary>
        /// As on Android, the unit id can be set only once on an ad view.
        /// </summary>
        public string AdUnitId
        {
            get => adUnitId;
            set => adUnitId = adUnitId == null ? value : throw new Java.Lang.IllegalStateException("The ad unit ID can only be set once on AdView.");
        }

        public void LoadAd(AdRequest request)
        {
            Phone.AdRequests.Add(AdUnitId);
        }
    }
}
