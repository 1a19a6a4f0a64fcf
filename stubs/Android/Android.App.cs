// Stand-in for the Android.App types of Xamarin.Android that the app head uses. Instrumentation
// is what the host program calls to drive an activity's lifecycle, as Android does.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Resource { get; set; }
    }

    /// <summary>
    /// The application's context. Android makes one per process; here it lives as long as the
    /// stand-in phone's current run.
    /// </summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : ContextWrapper
    {
        public Window Window { get; } = new Window();
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>
        /// With nothing left to go back to, the activity finishes, as on Android.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }
    }

    /// <summary>
    /// Calls an activity's lifecycle methods as the system does.
    /// </summary>
    public class Instrumentation
    {
        public virtual void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public virtual void CallActivityOnStart(Activity activity) => activity.OnStart();
        public virtual void CallActivityOnResume(Activity activity) => activity.OnResume();
        public virtual void CallActivityOnPause(Activity activity) => activity.OnPause();
        public virtual void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();

        public virtual void CallActivityOnNewIntent(Activity activity, Intent intent)
        {
            activity.Intent = intent;
            activity.OnNewIntent(intent);
        }
    }
}
