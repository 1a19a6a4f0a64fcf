// Stand-in for the Android.Content, Android.Content.PM and Android.Content.Res types of
// Xamarin.Android that the app head uses. What they do lands on the stand-in phone (AndroidStandIn).
using System;
using System.Collections.Generic;
using Android.OS;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string VibratorService = "vibrator";

        public virtual Res.Resources Resources { get; } = new Res.Resources();
        public virtual Context ApplicationContext => App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ClipboardService: return new ClipboardManager();
                case VibratorService: return new Vibrator();
                default: return null;
            }
        }

        /// <summary>
        /// The phone records the intent; the activity it names (a browser, the store) is not ours.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            // Android throws ActivityNotFoundException when no activity can handle the intent, but
            // this stub records every intent, whether it is handled or not.
            Phone.StartedIntents.Add(intent);
        }
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        readonly Dictionary<string, IParcelable> extras = new Dictionary<string, IParcelable>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }
    }

    public class ClipData : Java.Lang.Object
    {
        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }

        readonly Item item;

        ClipData(string label, Item item)
        {
            Label = label;
            this.item = item;
        }

        public string Label { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        /// <summary>
        /// This stub ignores the index and returns its single item, but Android's ClipData throws
        /// IndexOutOfBoundsException for an index past its items.
        /// </summary>
        public Item GetItemAt(int index) => item;
    }

    /// <summary>
    /// One clipboard for the phone, whichever manager sets it.
    /// </summary>
    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip
        {
            get => Phone.Clip;
            set => Phone.Clip = value;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Util.DisplayMetrics DisplayMetrics => Phone.DisplayMetrics;
    }
}
