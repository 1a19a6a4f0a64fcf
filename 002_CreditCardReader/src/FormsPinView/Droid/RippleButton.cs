using System;
using Android.Content;
using Android.Widget;

namespace FormsPinView.Droid
{
    /// <summary>
    /// The native key of the PIN keypad. OnClick is raised for each click, so the renderer needs
    /// no listener object of its own.
    /// </summary>
    public class RippleButton : Button
    {
        public event EventHandler OnClick;

        public RippleButton(Context context) : base(context)
        {
            Click += (sender, e) => OnClick?.Invoke(this, e);
        }
    }
}
