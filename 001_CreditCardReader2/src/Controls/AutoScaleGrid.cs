/*
 * Grid that scales each side of its margin, once, when its first parent is set, by App.ScreenWidth
 * divided by 480.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    public class AutoScaleGrid : Grid
    {
        private const double defaultScreenWidth = 480.0;
        private bool scaled;
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (scaled)
                return;
            scaled = true;
            // The Thickness is rebuilt whole; at a ScreenWidth of 960, a margin of 10 on each side
            // becomes 20.
            Margin = new Thickness(Margin.Left * (App.ScreenWidth / defaultScreenWidth), Margin.Top * (App.ScreenWidth / defaultScreenWidth), Margin.Right * (App.ScreenWidth / defaultScreenWidth), Margin.Bottom * (App.ScreenWidth / defaultScreenWidth));
        }
    }
}
