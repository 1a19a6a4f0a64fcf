/*
 * Lets the user pick a card type from a popup bound to itself. One lazily built command posts the
 * choice through MessagingCenter and then pops the popup from the Shell's navigation.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardTypePopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created on the first read of TypeCommand and reused after that.
        /// </summary>
        Command _typeCommand = null;

        /// <summary>
        /// Sends the tapped logo's file name as "ChangeType", the way ColorPopUp sends
        /// "ChangeColor", then closes.
        /// </summary>
        public Command TypeCommand => _typeCommand ?? (_typeCommand = new Command(async (param) =>
        {
            try
            {
                // A null parameter throws here and is caught below, so nothing is sent and the
                // popup stays open.
                MessagingCenter.Send<CardTypePopUp, string>(this, "ChangeType", param.ToString());
                await Shell.Current.Navigation.PopPopupAsync();
            }
            catch { }
        }));

        public CardTypePopUp()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach TypeCommand directly.
            BindingContext = this;
        }
    }
}
