/*
 * Hosts the card list and lets its view model reload each time the page comes into view.
 */
using CreditCardReader2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardsPage : ContentPage
    {
        /// <summary>
        /// Kept in a field so OnAppearing reaches the view model without casting BindingContext.
        /// </summary>
        readonly CardsViewModel viewModel;

        public CardsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new CardsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.OnAppearing();
        }
    }
}
