using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    /// <summary>
    /// Scales font and margin together. Each re-parent multiplies them again.
    /// </summary>
    public class AutoScaleLabel : Label
    {
        private const double defaultScreenWidth = 480.0;
        protected override void OnParentSet()
        {
            base.OnParentSet();
            FontSize *= (App.ScreenWidth / defaultScreenWidth);
            Margin = new Thickness(Margin.Left * (App.ScreenWidth / defaultScreenWidth), Margin.Top * (App.ScreenWidth / defaultScreenWidth), Margin.Right * (App.ScreenWidth / defaultScreenWidth), Margin.Bottom * (App.ScreenWidth / defaultScreenWidth));
        }
    }
}
