using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    /// <summary>
    /// Shown while the phone waits for a card; the read card arrives through ScanPage, which
    /// closes this popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ScanPopUp()
        {
            InitializeComponent();
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            try { await Navigation.PopPopupAsync(); }
            catch { }
        }
    }
}
