/*
 * Draws a pin pad key on Android as a native ripple button centered in a square frame layout. The
 * button is built once, when an element first attaches. It is 66 dp wide and tall, converted to
 * pixels, and shows the element's text. A click runs the element's command with its command
 * parameter.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using FormsPinView.Core;
using FormsPinView.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using vw = Android.Views;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(PinItemView), typeof(PinItemViewRenderer))]
namespace FormsPinView.Droid
{
    public class PinItemViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<PinItemView, View>
    {

        RippleButton _button;

        public static void Init()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<PinItemView> e)
        {
            base.OnElementChanged(e);

            var view = e.NewElement;

            // Building only while Control is null means the button and its click handler are
            // created once per renderer.
            if (view != null && Control == null)
            {
                // At density 3.0, 66 dp becomes 198 pixels, used for both the button and its
                // frame.
                var dpSize = (int)ConvertDpToPixel(66);
                // Native Android Button element created here
                _button = new RippleButton(Context); // activity is a Context
                _button.SetWidth(dpSize);
                _button.SetHeight(dpSize);
                _button.Text = Element.Text;
                _button.TextSize = 36;
                _button.SetTextColor(Android.Graphics.Color.Rgb(17,17,17));
                // This call uses dip units, so the 36 set here replaces the sp-based size assigned
                // two lines above.
                _button.SetTextSize(Android.Util.ComplexUnitType.Dip, 36);
                _button.Gravity = vw.GravityFlags.Center;
                _button.OnClick += bc;

                var lay = new FrameLayout(Context);
                var lp = new FrameLayout.LayoutParams(dpSize, dpSize);
                lp.Gravity = GravityFlags.Center;
                lay.AddView(_button, lp);

                SetNativeControl(lay);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        private float ConvertDpToPixel(float dp)
        {
            var px = dp * Context.Resources.DisplayMetrics.Density;
            // Rounds to the nearest pixel: 66 dp at density 2.625 is 173.25, which gives 173.
            return (int)Math.Round(px);
        }

        private void bc(object sender, EventArgs args)
        {
            // The null checks make a click do nothing once the element is detached or when it has
            // no command.
            Element?.Command?.Execute(Element?.CommandParameter);
        }
    }
}
