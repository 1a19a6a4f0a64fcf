/*
 * Declares a view that carries only an ad unit identifier: a string bindable property that
 * defaults to empty and flows one way from its source.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Controls
{
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create("AdUnitId", typeof(string), typeof(AdMobView), string.Empty, BindingMode.OneWay, null);
        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
