// Stand-in for the Android.Views and Android.Widget types of Xamarin.Android that the renderers
// use. Views keep their properties; nothing is drawn. A click comes from PerformClick, which the
// host or a test calls where a person would tap.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Center = 17
    }

    public class Window : Java.Lang.Object
    {
        public void SetStatusBarColor(Graphics.Color color)
        {
            Phone.StatusBarColor = color;
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public virtual void AddView(View child, LayoutParams @params)
        {
            // This stub does not check for a parent, so the same view can be added twice, but
            // Android throws IllegalStateException when the child already has a parent.
            child.LayoutParameters = @params;
            children.Add(child);
        }

        public View GetChildAt(int index) => children[index];
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public float TextSize { get; set; }
        public GravityFlags Gravity { get; set; }
        public Graphics.Color TextColor { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetTextColor(Graphics.Color color) => TextColor = color;
        /// <summary>
        /// This stub ignores the unit, so TextSize keeps the number as given, but Android converts
        /// it to pixels, so 14 Dip at density 3.0 reads back as 42.
        /// </summary>
        public void SetTextSize(Util.ComplexUnitType unit, float size) => TextSize = size;
        public void SetWidth(int pixels) => Width = pixels;
        public void SetHeight(int pixels) => Height = pixels;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public LinearLayout(Context context) : base(context)
        {
        }
    }
}
