using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    /// <summary>
    /// Only the font scales. A 960-wide screen doubles it.
    /// </summary>
    public class AutoScaleEntry : Entry
    {
        private const double defaultScreenWidth = 480.0;
        protected override void OnParentSet()
        {
            base.OnParentSet();                        
            FontSize *= (App.ScreenWidth / defaultScreenWidth);                        
        }
    }
}
