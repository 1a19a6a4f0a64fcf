/*
 * Drives the app through AppRun to check that the four switches keep their toggled values across
 * Restart, that auto scan then opens ScanPopUp, and that Back closes a popup, then a page, then
 * finishes the activity.
 */
using AndroidStandIn;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SwitchesAreKeptAcrossARestartAndAutoScanOpensTheScanner()
        {
            using var app = new AppRun();
            app.Tab("Settings");
            // The defaults are three switches off and expiring card alerts on, so toggling each
            // once flips every value.
            Assert.Contains("Auto scan on start\n  (off)\n  Auto copy card number\n  (off)\n  Vibrate on scan\n  (off)\n  Expiring card alerts\n  (on)", app.Text);
            foreach (var label in new[] { "Auto scan on start", "Auto copy card number", "Vibrate on scan", "Expiring card alerts" })
                app.Toggle(label);

            app.Restart();

            // Auto scan was switched on before the restart, so the scan popup must be on top right
            // after start.
            Assert.Equal("ScanPopUp", app.Top.GetType().Name);
            Assert.Contains("Hold your card to the back of your phone.", app.Text);
            app.Click("Cancel");
            // Cancel must leave Screen.Over empty before the Settings tab is opened again.
            Assert.Empty(Screen.Over);
            app.Tab("Settings");
            Assert.Contains("Auto scan on start\n  (on)\n  Auto copy card number\n  (on)\n  Vibrate on scan\n  (on)\n  Expiring card alerts\n  (off)", app.Text);
        }

        [Fact]
        public void BackClosesThePopupThenThePageThenLeavesTheApp()
        {
            using var app = new AppRun();
            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA"));
            app.Tap("dropdown_arrow.png", 0);
            Assert.Equal("CardTypePopUp", app.Top.GetType().Name);

            app.Back();
            Assert.Equal("EditCardPage", app.Top.GetType().Name);
            app.Tap("back_arrow_black.png");
            Assert.Equal("ScanPage", app.Top.GetType().Name);
            Assert.False(app.Activity.IsFinishing);

            app.Back();
            Assert.True(app.Activity.IsFinishing);
        }
    }
}
