using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    /// <summary>
    /// Bound to the EditCardViewModel of the expired card, whose EditCommand closes this popup and
    /// opens the editor.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiringCardPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ExpiringCardPopUp()
        {
            InitializeComponent();
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            try { await Navigation.PopPopupAsync(); }
            catch { }
        }
    }
}
