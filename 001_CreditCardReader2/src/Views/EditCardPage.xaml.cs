/*
 * Xamarin.Forms page code-behind that holds an Item, lets callers set the lbTitle label text, and
 * calls SetColor on the globally registered card reader each time the page appears.
 */
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using CreditCardReader2.ViewModels;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    public partial class EditCardPage : ContentPage
    {
        public Item Item { get; set; }

        public EditCardPage()
        {
            InitializeComponent();
        }

        public void ChangeTitle(string title)
        {
            lbTitle.Text = title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // GlobalInstance returns the one shared ICardReader instance instead of creating a new
            // one on each call.
            DependencyService.Get<ICardReader>(DependencyFetchTarget.GlobalInstance).SetColor();
        }
    }
}
