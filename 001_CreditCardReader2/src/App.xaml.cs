using CreditCardReader2.Interfaces;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Screen size in dp and its density, set by the platform before the app is built.
        /// </summary>
        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static float Density { get; set; }

        public App()
        {
            InitializeComponent();

            DependencyService.Register<CardDataStore>();
            MainPage = new AppShell();
        }

        /// <summary>
        /// The lock page goes over everything while a PIN is in use; it opens the scanner itself
        /// once unlocked.
        /// </summary>
        protected override async void OnStart()
        {
            PushNotifications.Initialize();

            var settings = DependencyService.Get<ISettings>();
            settings.RunCount++;
            await settings.SaveSettings();

            if (settings.UsePin)
            {
                await MainPage.Navigation.PushModalAsync(new PINLogin());
            }
            else if (settings.AutoScan)
            {
                await MainPage.Navigation.PushPopupAsync(new ScanPopUp());
            }
        }
    }
}
