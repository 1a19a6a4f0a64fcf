/*
 * Entry that scales only its font size, once, when its first parent is set, by App.ScreenWidth
 * divided by 480; a 360-wide screen gives 0.75.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    public class AutoScaleEntry : Entry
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
        }
    }
}
