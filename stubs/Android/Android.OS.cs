// Stand-in for the Android.OS, Android.Runtime, Android.Net, Android.Util and Android.Graphics
// types of Xamarin.Android that the app head uses.
using System;
using System.Globalization;
using AndroidStandIn;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IParcelable
    {
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        VibrationEffect(long milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public long Milliseconds { get; }

        /// <summary>
        /// This stub ignores the amplitude and checks nothing, but Android throws
        /// IllegalArgumentException for a duration of zero or less, or for an amplitude outside 1
        /// to 255 other than DefaultAmplitude.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds);
    }

    /// <summary>
    /// The phone records each vibration's length in milliseconds.
    /// </summary>
    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(VibrationEffect vibe)
        {
            Phone.Vibrations.Add(vibe.Milliseconds);
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text)
            {
                this.text = text;
            }

            public override string ToString() => text;
        }

        public static Uri Parse(string uriString) => new StringUri(uriString);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | red << 16 | green << 8 | blue);

        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        /// <summary>
        /// Takes "#RRGGBB" or "#AARRGGBB", as Android does.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // This stub takes hex only, but Android also takes color names such as "red".
            var value = int.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color(colorString.Length == 7 ? unchecked((int)0xFF000000) | value : value);
        }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }
}
