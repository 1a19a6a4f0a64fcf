using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    /// <summary>
    /// Scales font and margin together, once; a re-parent leaves them as they are.
    /// </summary>
    public class AutoScaleLabel : Label
    {
        private const double defaultScreenWidth = 480.0;
        private bool scaled;
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (scaled)
                return;
            scaled = true;
            FontSize *= (App.ScreenWidth / defaultScreenWidth);
            Margin = new Thickness(Margin.Left * (App.ScreenWidth / defaultScreenWidth), Margin.Top * (App.ScreenWidth / defaultScreenWidth), Margin.Right * (App.ScreenWidth / defaultScreenWidth), Margin.Bottom * (App.ScreenWidth / defaultScreenWidth));
        }
    }
}
