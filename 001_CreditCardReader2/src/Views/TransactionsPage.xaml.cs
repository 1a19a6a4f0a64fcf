using System.ComponentModel;
using Xamarin.Forms;
using CreditCardReader2.ViewModels;

namespace CreditCardReader2.Views
{	
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[DesignTimeVisible(false)]
	public partial class TransactionsPage : ContentPage
	{
		public TransactionsViewModel ViewModel { get; set; }

        public TransactionsPage ()
		{
			InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Throws NullReferenceException unless ViewModel is assigned before the page first
            // appears; the base call runs first so the page's own appearing logic precedes the
            // refresh.
            ViewModel.OnAppearing();
        }
       
    }
}
