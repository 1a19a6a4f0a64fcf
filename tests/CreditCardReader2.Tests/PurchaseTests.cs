using System;
using System.Linq;
using AndroidStandIn;
using Com.OneSignal;
using CreditCardReader2.Controls;
using CreditCardReader2.Services;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class PurchaseTests
    {
        [Fact]
        public void TransactionsOpenOnlyAfterTheirPurchaseAndListOnlyThatCard()
        {
            using var app = new AppRun();
            // Back after each tap leaves the editor; the second card tapped sits at index 1.
            app.TapCard(new ContactlessCard("5500000000000004", "11/28", "JANE ROE", "MASTERCARD") { Log = { new ContactlessCard.LogEntry(99, 840, new DateTime(2026, 10, 1, 8, 0, 0)) } });
            app.Back();
            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA") { Log = { new ContactlessCard.LogEntry(1250, 978, new DateTime(2026, 11, 2, 14, 5, 0)) } });
            app.Back();
            app.Tab("Cards");
            var list = app.All<CollectionView>().Single();
            list.SelectedItem = ((System.Collections.IList)list.ItemsSource)[1];

            // Without the recorded "advopt" product the purchase fails with an alert and the flag
            // stays off.
            app.Tap("View card transactions");
            Assert.Equal("Unable to process payment. Please try again.", app.Alert.Message);
            app.Alert.Answer(true);
            Assert.Equal("CardPage", app.Top.GetType().Name);
            Assert.False(app.Settings.IsTransactions);

            CrossInAppBilling.RecordPurchase("advopt");
            app.Tap("View card transactions");

            Assert.Equal("Thank you for your purchase! Recent transactions are now available.", app.Alert.Message);
            Assert.True(app.Settings.IsTransactions);
            Assert.Equal("TransactionsPage", app.Top.GetType().Name);
            // The log amount 1250 in currency 978 shows as 12.50 EUR; the other card's 99 in 840,
            // which would show as 0.99 USD, is absent because only the opened card's log is
            // listed. Copy joins time and amount with a tab and ends with CRLF.
            Assert.Contains("  - " + new DateTime(2026, 11, 2, 14, 5, 0) + " 12.50 EUR\n", app.Text);
            Assert.DoesNotContain(" 0.99 USD", app.Text);
            app.Tap("icon_copy.png");
            Assert.Equal(new DateTime(2026, 11, 2, 14, 5, 0) + "\t12.50 EUR\r\n", Phone.ClipText);
        }

        [Fact]
        public void RemoveAdsUnpaidKeepsTheBannerAndPaidRemovesItFromTheNextStart()
        {
            using var app = new AppRun();
            // A normal start initialises mobile ads and requests one banner; setting AdUnitId
            // again requests another.
            Assert.True(Phone.MobileAdsStarted);
            Assert.Equal(new[] { "YOUR_ADMOB_AD_UNIT_ID" }, Phone.AdRequests);
            Assert.Equal(50, app.All<AdMobView>().Single().HeightRequest);
            app.All<AdMobView>().Single().AdUnitId = "NEXT_AD_UNIT_ID";
            Assert.Equal(new[] { "YOUR_ADMOB_AD_UNIT_ID", "NEXT_AD_UNIT_ID" }, Phone.AdRequests);

            app.Tab("Settings");
            app.Tap("Remove ads");
            Assert.Equal("Unable to process payment. Please try again.", app.Alert.Message);
            app.Alert.Answer(true);
            Assert.False(app.Settings.IsAdFree);

            CrossInAppBilling.RecordPurchase("adsfree");
            app.Tap("Remove ads");
            // Buying ad removal sets IsAdFree but the banner stays until the next start, which
            // skips ads and gives the banner zero height.
            Assert.Equal("Thank you for your purchase! Please restart the app to remove the ads.", app.Alert.Message);
            Assert.True(app.Settings.IsAdFree);

            app.Restart();
            Assert.False(Phone.MobileAdsStarted);
            Assert.Empty(Phone.AdRequests);
            Assert.Equal(0, app.All<AdMobView>().Single().HeightRequest);
        }

        [Fact]
        public void RestoreFindsOnlyARecordedPurchase()
        {
            using var app = new AppRun();
            app.Tab("Settings");
            app.Tap("Restore purchase");
            // Restore finds nothing until "adsfree" is recorded, then sets IsAdFree.
            Assert.Equal("Cannot find previous purchase. Please try again.", app.Alert.Message);
            app.Alert.Answer(true);

            CrossInAppBilling.RecordPurchase("adsfree");
            app.Tap("Restore purchase");
            Assert.Equal("Your purchase was restored successfully!", app.Alert.Message);
            Assert.True(app.Settings.IsAdFree);
        }

        [Fact]
        public void BannerHeightFollowsTheScreenHeight()
        {
            using var app = new AppRun();
            try
            {
                // In dp, 1200 px at density 3 is 400 dp and expects 32, and 2400 px is 800 dp and
                // expects 90; each size is checked after a restart.
                foreach (var (heightPixels, density, banner) in new[] { (1200, 3f, 32), (2400, 3f, 90) })
                {
                    Phone.DisplayMetrics.HeightPixels = heightPixels;
                    Phone.DisplayMetrics.Density = density;
                    app.Restart();
                    // Searched from the shown page rather than Top, since by these run counts the
                    // rating popup can lie over it.
                    Assert.Equal(banner, app.All<AdMobView>(Screen.Shown).Single().HeightRequest);
                }
            }
            finally
            {
                // The display metrics are shared by every run, so the defaults other tests expect,
                // 1920 px at density 3, are put back even when an assertion fails.
                Phone.DisplayMetrics.HeightPixels = 1920;
                Phone.DisplayMetrics.Density = 3f;
            }
        }

        [Fact]
        public void RatingPromptOnItsRunCountOpensTheStoreAndStopsOnceRated()
        {
            using var app = new AppRun();
            // The second start shows no prompt; at the third the count reads 4 and RatePopUp is on
            // top.
            app.Restart();
            Assert.DoesNotContain("RatePopUp", app.Text);
            app.Restart();
            Assert.Equal(4, app.Settings.RunCount);
            Assert.Equal("RatePopUp", app.Top.GetType().Name);

            // Rate closes the popup, sets IsRated and starts one intent to the store page; a rated
            // app gets no prompt at later starts.
            app.Click("Rate");

            Assert.Empty(Screen.Over);
            Assert.True(app.Settings.IsRated);
            Assert.Equal("market://details?id=com.vendor.creditcardreader", Phone.StartedIntents.Single().Data.ToString());
            app.Settings.RunCount = 6;
            app.Restart();
            Assert.DoesNotContain("RatePopUp", app.Text);
        }

        [Fact]
        public async System.Threading.Tasks.Task PushNotificationShowsAnAlertOnThisDeviceOnly()
        {
            using var app = new AppRun();
            string playerId = null;
            // IdsAvailable hands this device's id to the callback; a notification for any other id
            // shows nothing.
            OneSignal.Current.IdsAvailable((id, token) => playerId = id);

            await PushNotifications.PushNotification(Guid.NewGuid().ToString(), "Not for you");
            Assert.Empty(Screen.Alerts);
            await PushNotifications.PushNotification(playerId, "Your card expires soon");

            Assert.Equal(("Credit Card Reader", "Your card expires soon"), (app.Alert.Title, app.Alert.Message));
        }
    }
}
