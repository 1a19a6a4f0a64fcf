/*
 * Button that, once its first parent is set, multiplies its font size and its height and width
 * requests by App.ScreenWidth divided by 480.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    public class AutoScaleButton : Button
    {
        private const double defaultScreenWidth = 480.0;
        private bool scaled;
        /// <summary>
        /// Scales on the first parent set only, so re-parenting does not scale again.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (scaled)
                return;
            scaled = true;
            // The same factor applies to all five values. For example, a ScreenWidth of 720 gives
            // 1.5, so a font size of 14 becomes 21.
            FontSize *= (App.ScreenWidth / defaultScreenWidth);
            HeightRequest *= (App.ScreenWidth / defaultScreenWidth);
            MinimumHeightRequest *= (App.ScreenWidth / defaultScreenWidth);
            WidthRequest *= (App.ScreenWidth / defaultScreenWidth);
            MinimumWidthRequest *= (App.ScreenWidth / defaultScreenWidth);
        }
    }
}
