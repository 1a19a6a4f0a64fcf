/*
 * Binds a PIN screen and a fingerprint toggle to an ISettings service taken from
 * DependencyService. IsEnabled, Pin and ConfirmPin each check whether the PIN and its confirmation
 * match at four characters. When they do, they copy the PIN into settings and set UsePin, so the
 * save happens whichever field the user completes last. The fingerprint toggle only changes a
 * local field; EnrollCommand pushes it to settings after a successful fingerprint authentication
 * and reverts the toggle on failure. The constructor seeds every field from settings.
 */
using System;
using CreditCardReader2.Interfaces;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class PinViewModel:BaseViewModel
    {
        /// <summary>
        /// Set once in the constructor and shared by all three setters and the enroll command.
        /// </summary>
        readonly ISettings settings;
        /// <summary>
        /// Backing fields; pin and confirmPin reach settings only when they match at four
        /// characters.
        /// </summary>
        bool usePin;
        string pin;
        string confirmPin;
        bool fingerprintEnroll;
        public bool IsEnabled
        {
            get => usePin;
            set
            {
                // Skipping an unchanged value keeps a binding write-back from repeating the save
                // or alert below.
                if (usePin == value)
                    return;
                usePin = value;
                OnPropertyChanged(nameof(IsEnabled));
                if (usePin)
                {
                    // Example: pin "1234" and confirm "1234" saves; pin "123" and confirm "123"
                    // shows the mismatch alert, because the length check fails even though the
                    // texts match.
                    if (!String.IsNullOrEmpty(pin) && !String.IsNullOrEmpty(confirmPin))
                    {
                        if (pin == confirmPin && pin.Length == 4)
                        {
                            settings.Pin = pin;
                            settings.UsePin = true;
                            Shell.Current.DisplayAlert("Pin setup", "Your pin is now set.", "OK");
                        }
                        else
                        {
                            Shell.Current.DisplayAlert("Error", "Your pin does not match confirm pin.", "OK");
                        }
                    }
                    else
                    {
                        // Do nothing 
                        // Waiting for user to enter the pin and confirm pin
                    }
                }
                else
                {
                    // Turning the option off clears only UsePin; the stored Pin value is left in
                    // settings.
                    if (settings.UsePin)
                        settings.UsePin = false;
                }
            }
        }

        public string Pin
        {
            get => pin;
            set
            {
                // As in ConfirmPin, the same value returns early so a binding write-back does not
                // repeat the save and alert. The confirmation may be typed first, so a
                // four-character PIN is checked against it and saved here too.
                if (pin == value)
                    return;
                pin = value;
                OnPropertyChanged(nameof(Pin));
                // pin?.Length is null when pin is null, which is not equal to 4, so a cleared
                // field skips the check. Example: confirm "1234" already typed, then pin "12" is
                // silent, "1234" saves and "1235" alerts.
                if (usePin && !String.IsNullOrEmpty(confirmPin) && pin?.Length == 4)
                {
                    if (pin == confirmPin)
                    {
                        settings.Pin = pin;
                        settings.UsePin = true;
                        Shell.Current.DisplayAlert("Pin setup", "Your pin is now set.", "OK");
                    }
                    else
                    {
                        Shell.Current.DisplayAlert("Error", "Your pin does not match confirm pin.", "OK");
                    }
                }
            }
        }

        public string ConfirmPin
        {
            get => confirmPin;
            set
            {
                // Same early return as the other setters, for the same reason.
                if (confirmPin == value)
                    return;
                confirmPin = value;
                OnPropertyChanged(nameof(ConfirmPin));
                if (usePin)
                {
                    if (!String.IsNullOrEmpty(pin) && !String.IsNullOrEmpty(confirmPin))
                    {
                        if (pin == confirmPin && pin.Length == 4)
                        {
                            settings.Pin = pin;
                            settings.UsePin = true;
                            Shell.Current.DisplayAlert("Pin setup", "Your pin is now set.", "OK");
                        }
                        else
                        {
                            // The mismatch alert waits until the confirmation reaches four
                            // characters, so pin "1234" with confirm "12" stays silent while the
                            // user is still typing.
                            if (!String.IsNullOrEmpty(confirmPin) && confirmPin.Length == 4)
                            {
                                Shell.Current.DisplayAlert("Error", "Your pin does not match confirm pin.", "OK");
                            }
                        }
                    }
                    else
                    {
                        // Do nothing 
                        // Waiting for user to enter the pin and confirm pin
                    }
                }
                else
                {
                    // While the option is off, any change to the confirmation writes UsePin false
                    // to settings.
                    settings.UsePin = false;

                }
            }
        }

        public bool FingerprintEnroll
        {
            get => fingerprintEnroll;
            set
            {
                // Changing the toggle does not touch settings; EnrollCommand must run to apply it.
                if (value == fingerprintEnroll)
                    return;
                fingerprintEnroll = value;
                OnPropertyChanged(nameof(FingerprintEnroll));
            }
        }

        Command enrollCommand;
        /// <summary>
        /// Created lazily on first access and reused; the can-execute delegate always returns true.
        /// </summary>
        public Command EnrollCommand => enrollCommand ??
                                         (enrollCommand = new Command(async o =>
                                         {
                                             // Does nothing when the toggle already equals the
                                             // stored value, so no fingerprint prompt is shown.
                                             if (settings.FingerprintEnroll != fingerprintEnroll)
                                             {
                                                 var request = new AuthenticationRequestConfiguration("Biometric Login", "confirm with your fingerprint.");
                                                 FingerprintAuthenticationResult result =
                                                     await CrossFingerprint.Current.AuthenticateAsync(request);
                                                 if (result.Authenticated)
                                                 {
                                                     // This is the only place FingerprintEnroll is
                                                     // written to settings, and the only place here that
                                                     // calls SaveSettings.
                                                     settings.FingerprintEnroll = fingerprintEnroll;
                                                     await settings.SaveSettings();
                                                 }
                                                 else
                                                 {
                                                     // NotAvailable gets its own message asking the user
                                                     // to enroll a fingerprint; every other failed status
                                                     // gets the generic retry message.
                                                     if (result.Status ==
                                                         FingerprintAuthenticationResultStatus.NotAvailable)
                                                     {
                                                         await Application.Current.MainPage.DisplayAlert("Error",
                                                             "This option needs an enrolled biometric to work properly. Please enroll a fingerprint first.",
                                                             "OK");
                                                     }
                                                     else
                                                     {
                                                         await Application.Current.MainPage.DisplayAlert("Error",
                                                             "Unable to enroll your biometric. Please try again.",
                                                             "OK");

                                                     }

                                                     // Reverts the local toggle and raises the change so
                                                     // a bound switch flips back to the stored state.
                                                     fingerprintEnroll = !fingerprintEnroll;
                                                     OnPropertyChanged(nameof(FingerprintEnroll));
                                                 }
                                             }
                                         },
                                                    o => true));


        public PinViewModel() : base()
        {
            // An ISettings implementation must be registered with DependencyService before this
            // view model is built.
            settings = DependencyService.Get<ISettings>();
            usePin = settings.UsePin;
            if (usePin)
            {
                // Filling both fields with the stored PIN makes them match when the page opens.
                pin = settings.Pin;
                confirmPin = settings.Pin;
            }

            fingerprintEnroll = settings.FingerprintEnroll;
        }
    }
}
