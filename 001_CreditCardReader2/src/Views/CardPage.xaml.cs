using CreditCardReader2.Interfaces;
using CreditCardReader2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardPage : ContentPage
    {
        public CardPage()
        {
            InitializeComponent();
            Application.Current.ModalPopped += Application_ModalPopped;
        }

        /// <summary>
        /// A closed card page is never shown again, so its view model stops reloading on settings
        /// changes; a stale one would close whatever page is open when its card is gone.
        /// </summary>
        void Application_ModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (e.Modal != this)
                return;
            Application.Current.ModalPopped -= Application_ModalPopped;
            if (BindingContext is CardViewModel viewModel)
                DependencyService.Get<ISettings>().SettingsChanged -= viewModel.Settings_SettingsChanged;
        }
    }
}
