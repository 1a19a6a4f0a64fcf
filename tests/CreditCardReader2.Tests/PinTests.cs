/*
 * Checks the PIN settings page, how the PIN is stored, the lock page at start and the biometric
 * option. SetPin turns the option on, types a matching pair and dismisses the confirmation alert,
 * leaving the PIN page open for further toggles.
 */
using System.Linq;
using Plugin.Fingerprint;
using Xamarin.Forms;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class PinTests
    {
        static void OpenPinPage(AppRun app)
        {
            app.Tab("Settings");
            app.Tap("Secure app with PIN");
            Assert.Equal("PinPage", app.Top.GetType().Name);
        }

        static void SetPin(AppRun app, string pin)
        {
            OpenPinPage(app);
            app.Toggle("Secure app with PIN");
            app.Type("Enter PIN (4 digits)", pin);
            app.Type("Confirm PIN", pin);
            app.Alert.Answer(true);
        }

        [Fact]
        public void PinAndMatchingConfirmationAreStoredEncrypted()
        {
            using var app = new AppRun();
            OpenPinPage(app);
            app.Toggle("Secure app with PIN");
            app.Type("Enter PIN (4 digits)", "1234");
            // A confirmation shorter than four digits is not compared yet, so no alert; four
            // mismatched digits give the error and leave UsePin off.
            app.Type("Confirm PIN", "12");
            Assert.Empty(AndroidStandIn.Screen.Alerts);
            app.Type("Confirm PIN", "1243");
            Assert.Equal(("Error", "Your pin does not match confirm pin."), (app.Alert.Title, app.Alert.Message));
            app.Alert.Answer(true);
            Assert.False(app.Settings.UsePin);

            app.Type("Confirm PIN", "1234");

            Assert.Equal("Your pin is now set.", app.Alert.Message);
            Assert.True(app.Settings.UsePin);
            Assert.Equal("1234", app.Settings.Pin);
            // The stored property does not hold the plain digits, and a stored value the settings
            // did not write reads back as an empty PIN instead of throwing.
            Assert.DoesNotContain("1234", (string)Application.Current.Properties["Pin"]);
            Application.Current.Properties["Pin"] = "bm90IGl0cyBvd24=";
            Assert.Equal("", app.Settings.Pin);
        }

        [Fact]
        public void PinTypedAfterItsConfirmationIsStored()
        {
            using var app = new AppRun();
            OpenPinPage(app);
            app.Toggle("Secure app with PIN");
            // The check runs on whichever field completes the pair: with the confirmation typed
            // first, the PIN's fourth digit triggers it.
            app.Type("Confirm PIN", "1234");
            app.Type("Enter PIN (4 digits)", "123");
            Assert.Empty(AndroidStandIn.Screen.Alerts);
            app.Type("Enter PIN (4 digits)", "1234");

            Assert.Equal("Your pin is now set.", app.Alert.Message);
            Assert.True(app.Settings.UsePin);
            Assert.Equal("1234", app.Settings.Pin);

            // The page opened again fills in the stored PIN without setting it anew.
            app.Alert.Answer(true);
            app.Back();
            OpenPinPage(app);
            Assert.Empty(AndroidStandIn.Screen.Alerts);
        }

        [Fact]
        public void LockPageOpensOnlyForTheRightPin()
        {
            using var app = new AppRun();
            // Past the run counts that prompt for a rating.
            app.Settings.RunCount = 10;
            app.Click("Add manually");
            app.Type("Card number", "5500000000000004");
            app.Type("Expiry date", "01/20");
            app.Click("Save card");
            app.Tab("Settings");
            // Auto scan and the past expiry make the unlocked start show both popups asserted at
            // the end.
            app.Toggle("Auto scan on start");
            SetPin(app, "1234");

            app.Restart();
            Assert.Equal("PINLogin", app.Top.GetType().Name);
            // A wrong PIN alerts and keeps the lock page; Back there finishes the activity instead
            // of passing the lock.
            app.KeyPin("1111");
            Assert.Equal("Wrong PIN. Please try again.", app.Alert.Message);
            app.Alert.Answer(true);
            Assert.Equal("PINLogin", app.Top.GetType().Name);
            app.Back();
            Assert.True(app.Activity.IsFinishing);

            app.Restart();
            app.KeyPin("1234");

            // After the right PIN the scan page is shown with the scan popup and then the
            // expiring-card popup over it, in that order.
            Assert.Equal(new[] { "ScanPage", "ScanPopUp", "ExpiringCardPopUp" }, new[] { AndroidStandIn.Screen.Shown }.Concat(AndroidStandIn.Screen.Over).Select(p => p.GetType().Name));
        }

        [Fact]
        public void BiometricLoginNeedsAnEnrolledFingerAndThenUnlocksAtStart()
        {
            using var app = new AppRun();
            SetPin(app, "1234");
            // Without an enrolled finger the switch is refused with an alert and shown off again.
            app.Toggle("Biometric login");
            Assert.StartsWith("This option needs an enrolled biometric", app.Alert.Message);
            app.Alert.Answer(true);
            Assert.Contains("Biometric login\n  (off)", app.Text);

            CrossFingerprint.Enrolled = true;
            // With a finger enrolled, the setting is saved only once a touch succeeds.
            app.Toggle("Biometric login");
            Assert.False(app.Settings.FingerprintEnroll);
            CrossFingerprint.Touch(true);
            Assert.True(app.Settings.FingerprintEnroll);

            app.Restart();
            // At start a failed touch leaves the lock page, while a successful one skips it.
            CrossFingerprint.Touch(false);
            Assert.Equal("PINLogin", app.Top.GetType().Name);

            app.Restart();
            CrossFingerprint.Touch(true);
            Assert.DoesNotContain("PINLogin", app.Text);
        }
    }
}
