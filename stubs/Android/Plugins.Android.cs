// Stand-in for the Android parts of Plugin.CurrentActivity and Xamarin.Essentials.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }

            public void Init(Activity activity, Bundle bundle)
            {
                Activity = activity;
            }
        }

        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }
}

namespace Xamarin.Essentials
{
    /// <summary>
    /// Essentials keeps the activity for its Android calls. The app's own code calls the Android
    /// API for what it needs here, and no permission is ever requested, so no result arrives.
    /// </summary>
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
