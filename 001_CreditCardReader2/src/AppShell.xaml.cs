using CreditCardReader2.ViewModels;
using CreditCardReader2.Views;
using Xamarin.Forms;

namespace CreditCardReader2
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            Routing.RegisterRoute(nameof(EditCardPage), new NewCardRoute());
        }

        /// <summary>
        /// The editor reached by route adds a new card, and closes modally as it does when opened
        /// from the Scan page.
        /// </summary>
        class NewCardRoute : RouteFactory
        {
            public override Element GetOrCreate()
            {
                var page = new EditCardPage { BindingContext = new EditCardViewModel() };
                page.ChangeTitle("Add New Card");
                Shell.SetPresentationMode(page, PresentationMode.Modal);
                return page;
            }
        }
    }
}
