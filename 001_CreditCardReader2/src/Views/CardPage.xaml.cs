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
        }
    }
}
