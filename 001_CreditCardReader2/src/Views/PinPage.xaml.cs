/*
 * Page that binds a new PinViewModel when built and, every time it appears, calls SetColor on the
 * ICardReader that DependencyService resolves for the platform.
 */
using CreditCardReader2.Interfaces;
using CreditCardReader2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinPage : ContentPage
    {
        public PinPage()
        {
            InitializeComponent();
            BindingContext = new PinViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The reader is looked up again on each appearance rather than stored in a field.
            DependencyService.Get<ICardReader>().SetColor();
        }
    }
}
