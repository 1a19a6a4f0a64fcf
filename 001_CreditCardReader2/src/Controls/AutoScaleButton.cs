using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    /// <summary>
    /// Scales size by App.ScreenWidth / 480. On a 720-wide screen a font of 14 becomes 21.
    /// </summary>
    public class AutoScaleButton : Button
    {
        private const double defaultScreenWidth = 480.0;
        /// <summary>
        /// Runs on every parent set, so re-parenting scales again.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            FontSize *= (App.ScreenWidth / defaultScreenWidth);
            HeightRequest *= (App.ScreenWidth / defaultScreenWidth);
            MinimumHeightRequest *= (App.ScreenWidth / defaultScreenWidth);
            WidthRequest *= (App.ScreenWidth / defaultScreenWidth);
            MinimumWidthRequest *= (App.ScreenWidth / defaultScreenWidth);
        }
    }
}
