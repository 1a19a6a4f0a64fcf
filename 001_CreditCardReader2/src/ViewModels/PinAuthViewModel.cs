using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CreditCardReader2.Interfaces;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    /// <summary>
    /// Backs the lock page: the keyed PIN is checked against the stored one, and an enrolled
    /// fingerprint may open the lock instead.
    /// </summary>
    public class PinAuthViewModel : BaseViewModel
    {
        readonly ISettings settings;

        public int PinLength => 4;
        public Func<IList<char>, bool> ValidatorFunc { get; }
        public Command ErrorCommand { get; }

        public PinAuthViewModel()
        {
            settings = DependencyService.Get<ISettings>();
            ValidatorFunc = digits => new string(digits.ToArray()) == settings.Pin;
            ErrorCommand = new Command(async () => await Application.Current.MainPage.DisplayAlert("Error", "Wrong PIN. Please try again.", "OK"));
        }

        /// <summary>
        /// Asks for the fingerprint when biometric login is on; true only for a match.
        /// </summary>
        public async Task<bool> AuthenticateFingerprintAsync()
        {
            if (!settings.FingerprintEnroll)
                return false;

            var request = new AuthenticationRequestConfiguration("Biometric Login", "confirm with your fingerprint.");
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            return result.Authenticated;
        }
    }
}
