/*
 * Backs the settings screen. The toggles read and write ISettings directly and raise change
 * notifications. Ad-free purchase and restore commands go through PaymentService and persist
 * IsAdFree. Link and navigation commands open web pages or push pages and popups.
 */
using CreditCardReader2.Interfaces;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Created the first time it is read and reused afterwards. It uses a different product id
        /// on iOS than on other platforms, and the restore command must use the same id.
        /// </summary>
        public Command AdsFreeCommand
        {
            get
            {
                if (adsFreeCommand == null)
                {
                    adsFreeCommand = new Command(async () =>
                    {
                        var productId = "adsfree";
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            productId = "adsfreecc";
                        }

                        var purchased = await PaymentService.MakePurchase(productId);
                        // Saves the flag at once, but the alert tells the user to restart. Ads are
                        // hidden only after a restart.
                        if (purchased)
                        {
                            settings.IsAdFree = true;
                            await settings.SaveSettings();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Thank you for your purchase! Please restart the app to remove the ads.", "OK");
                                }
                                catch { }
                            });
                        }
                    });
                }
                return adsFreeCommand;
            }
        }

        public Command RestoreAdsFreeCommand
        {
            get
            {
                if (restoreAdsFreeCommand == null)
                {
                    restoreAdsFreeCommand = new Command(async () =>
                    {
                        var productId = "adsfree";
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            productId = "adsfreecc";
                        }

                        // False covers both "never bought" and a failed store query, so both show
                        // the "cannot find" message.
                        var purchased = await PaymentService.WasItemPurchased(productId);
                        if (purchased == true)
                        {
                            settings.IsAdFree = true;
                            await settings.SaveSettings();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Your purchase was restored successfully!", "OK");
                                }
                                catch { }
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Cannot find previous purchase. Please try again.", "OK");
                                }
                                catch { }
                            });
                        }
                    });
                }
                return restoreAdsFreeCommand;
            }
        }




        private Command adsFreeCommand;
        private Command restoreAdsFreeCommand;

        ISettings settings;

        /// <summary>
        /// These setters update the settings object and notify the view, but they do not call
        /// SaveSettings.
        /// </summary>
        public bool AutoScan
        {
            get => settings.AutoScan;
            set
            {
                settings.AutoScan = value;
                OnPropertyChanged(nameof(AutoScan));
            }
        }

        public bool AutoCopy
        {
            get => settings.AutoCopy;
            set
            {
                settings.AutoCopy = value;
                OnPropertyChanged(nameof(AutoCopy));
            }
        }
        public bool VibrateOnScan
        {
            get => settings.VibrateOnScan;
            set
            {
                settings.VibrateOnScan = value;
                OnPropertyChanged(nameof(VibrateOnScan));
            }
        }
        public bool ExpAlert
        {
            get => settings.ExpAlert;
            set
            {
                settings.ExpAlert = value;
                OnPropertyChanged(nameof(ExpAlert));
            }
        }

        /// <summary>
        /// Created once per view model when it is constructed, and does not depend on settings.
        /// Launch errors are ignored, so a failure does nothing the user can see.
        /// </summary>
        public Command AboutCommand { get; } = new Command(async () =>
        {
            try
            {
                await Launcher.TryOpenAsync("https://www.vendor.example");
            }
            catch { }
        });

        public Command AppsCommand { get; } = new Command(async () =>
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Launcher.TryOpenAsync("https://apps.apple.com/developer/id0000000000");
                }
                else
                {
                    await Launcher.TryOpenAsync("https://play.google.com/store/apps/dev?id=0000000000000000000");
                }
            }
            catch { }
        });

        public Command PolicyCommand { get; } = new Command(async () =>
        {
            try
            {
                await Launcher.TryOpenAsync("https://www.vendor.example/privacy-policy");
            }
            catch { }
        });

        public Command RateCommand { get; } = new Command(async () =>
        {
            try
            {
                // Popups and the modal PIN page are pushed through the current Shell navigation
                // stack. Any exception is swallowed, leaving the user on the settings page.
                await Shell.Current.Navigation.PushPopupAsync(new RatePopUp());
            }
            catch { }
        });

        public Command PinCommand { get; } = new Command(async () =>
        {
            try
            {
                await Shell.Current.Navigation.PushModalAsync(new PinPage());
            }
            catch { }
        });

        public Command ExpiringCommand { get; } = new Command(async () =>
        {
            try
            {
                await Shell.Current.Navigation.PushPopupAsync(new ExpiringCardPopUp());
            }
            catch { }
        });


        /// <summary>
        /// Commands that use settings read the field only when they run, so it is set by the time
        /// any of them runs.
        /// </summary>
        public SettingsViewModel()
        {
            settings = DependencyService.Get<ISettings>();
        }
    }
}
