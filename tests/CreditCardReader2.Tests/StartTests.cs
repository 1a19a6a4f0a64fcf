/*
 * Checks that start shows the Scan tab first and that each Restart raises Settings.RunCount by
 * one.
 */
using AndroidStandIn;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheScanTabAndCountsTheRun()
        {
            using var app = new AppRun();
            Assert.StartsWith("[Tabs] *Scan* | Cards | Settings\n[Page] ScanPage\n  Scan\n", app.Text);
            // A fresh run already reports 2, so Restart must give 3.
            Assert.Equal(2, app.Settings.RunCount);

            app.Restart();
            Assert.Equal(3, app.Settings.RunCount);
        }
    }
}
