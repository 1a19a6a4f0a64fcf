using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        Command _colorCommand = null;
        public Command ColorCommand
        {
            get
            {
                // The command is created once on first read and reused, so every frame binds to
                // the same instance.
                if (_colorCommand == null)
                {
                    _colorCommand = new Command(
                        async (param) =>
                        {
                            try
                            {
                                // The message carries the tapped frame's CommandParameter, a file
                                // name such as "card_red.png", so subscribers must listen on
                                // ColorPopUp with the key "ChangeColor". It is sent before the pop
                                // so the receiver gets the colour even if closing fails.
                                MessagingCenter.Send<ColorPopUp, string>(this, "ChangeColor", param.ToString());
                                // Failures from sending or closing are swallowed, so a tap never
                                // crashes the app, but a failed close leaves the popup open with
                                // no sign of the error.
                                await Shell.Current.Navigation.PopPopupAsync();
                            }
                            catch { }
                        });
                }

                return _colorCommand;
            }
        }
        public string SelectedColor { get; set; }

        public ColorPopUp()
        {
            InitializeComponent();
            // The XAML binds each TapGestureRecognizer to ColorCommand, which resolves only
            // because the page is its own binding context.
            BindingContext = this;
        }

        public ColorPopUp(FileImageSource color)
        {
            InitializeComponent();
            BindingContext = this;

            // Only the image file name is compared, so the argument must be a FileImageSource
            // whose File matches one of the CommandParameter names in the XAML. Any name not
            // listed here, including the blue one, falls to the default and highlights the Blue
            // frame.
            switch (color.File)
            {
                case "card_grey.png":
                    // This light tint marks the card's current colour, and every other frame keeps
                    // the White set in the XAML.
                    frameGray.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_black.png":
                    frameBlack.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_yellow.png":
                    frameYellow.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_peach.png":
                    framePeach.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_red.png":
                    frameRed.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_pink.png":
                    framePink.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_green.png":
                    frameGreen.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                case "card_turq.png":
                    frameTurq.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;

                default:
                    frameBlue.BackgroundColor = Color.FromHex("#DAEFFA");
                    break;
            };
        }

        // Invoked when a page is about to appear.
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        // Invoked right before a page is removed from the content
        // page level.  
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        // Invoked immediately after the when the Appearing transition has 
        // been finished, and after OnAppearingAnimationBegin is triggered.
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

        }

        // Invoked right after the when the Disappearing transition starts
        // and before OnDisappeared is triggered.
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        // Invoked right after the when the Disappearing transition has been finished
        // and OnDisappearingAnimationBegin is triggered.
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return base.OnBackgroundClicked();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // This closes the popup without sending a colour, so the card keeps its current one.
            try { await this.Navigation.PopPopupAsync(); }
            catch { }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
    }
}
