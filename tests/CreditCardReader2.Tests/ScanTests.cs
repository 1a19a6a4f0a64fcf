using System;
using System.Linq;
using AndroidStandIn;
using Plugin.PayCards;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// Returns a fresh card each call, so a test can change its log without affecting another.
        /// </summary>
        static ContactlessCard Visa() => new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA")
        {
            Log = { new ContactlessCard.LogEntry(1250, 978, new DateTime(2026, 11, 2, 14, 5, 0)) }
        };

        [Fact]
        public void TappedCardIsStoredWithItsLogAndOpensInTheEditor()
        {
            using var app = new AppRun();
            // Scan opens ScanPopUp; the tap closes it and opens the editor.
            app.Click("Scan");
            Assert.Equal("ScanPopUp", app.Top.GetType().Name);

            app.TapCard(Visa());

            Assert.Equal("EditCardPage", app.Top.GetType().Name);
            Assert.Contains("Card number: 4111111111111111\n", app.Text);
            Assert.Contains("Expiry date: 03/27\n", app.Text);
            Assert.Contains("Cardholder name: DOE/JOHN\n", app.Text);
            Assert.DoesNotContain("ScanPopUp", app.Text);
            var card = Assert.Single(app.Settings.History);
            // The tap fills both the type field and the seventh field with its brand, and its log
            // amount 1250 is stored as 12.5.
            Assert.Equal("4111111111111111|03/27|DOE/JOHN|VISA|||VISA|||", card.ToString());
            var record = Assert.Single(app.Settings.Transactions);
            Assert.Equal(("4111111111111111", 12.5f, "EUR", new DateTime(2026, 11, 2, 14, 5, 0)), (record.Card, record.Amount, record.Currency, record.Time));
        }

        [Fact]
        public void KnownCardTappedAgainOnlyHasItsLogReplaced()
        {
            using var app = new AppRun();
            app.TapCard(Visa());
            app.Type("Cardholder name", "JOHN DOE");
            app.Click("Save card");

            // The second tap's log of 300 and 700 becomes 3 and 7, replacing the first log, while
            // the name edited in between is kept. The killed restart skips the pause, so the new
            // log was saved at the tap.
            var again = Visa();
            again.Log[0] = new ContactlessCard.LogEntry(300, 840, new DateTime(2026, 12, 1, 9, 0, 0));
            again.Log.Add(new ContactlessCard.LogEntry(700, 840, new DateTime(2026, 12, 2, 9, 0, 0)));
            app.TapCard(again);

            Assert.Equal("JOHN DOE", Assert.Single(app.Settings.History).Name);
            Assert.Contains("Cardholder name: JOHN DOE\n", app.Text);
            Assert.Equal(new[] { 3f, 7f }, app.Settings.Transactions.Select(t => t.Amount));
            app.Restart(killed: true);
            Assert.Equal(new[] { 3f, 7f }, app.Settings.Transactions.Select(t => t.Amount));
        }

        [Fact]
        public void CardReadWithJustAnIbanIsKnownTheSecondTime()
        {
            using var app = new AppRun();
            // No card number but an IBAN; the second call with the same IBAN matches the stored
            // card instead of adding one, and Back closes the first editor in between.
            Views.ScanPage.Instance.OnAccountRecieved(null, "JANE ROE", "11/28", "DE89370400440532013000", "GIROCARD", null);
            app.Back();
            Views.ScanPage.Instance.OnAccountRecieved(null, "JANE ROE", "11/28", "DE89370400440532013000", "GIROCARD", null);

            Assert.Equal("DE89370400440532013000", Assert.Single(app.Settings.History).Number);
            Assert.Equal("EditCardPage", app.Top.GetType().Name);
        }

        [Fact]
        public void AutoCopyAndVibrateFollowTheSettings()
        {
            using var app = new AppRun();
            app.TapCard(Visa());
            // Both options start off; once toggled on, the next tap copies the number and vibrates
            // once.
            Assert.Null(Phone.ClipText);
            Assert.Empty(Phone.Vibrations);

            app.Back();
            app.Tab("Settings");
            app.Toggle("Auto copy card number");
            app.Toggle("Vibrate on scan");
            app.TapCard(Visa());

            Assert.Equal("4111111111111111", Phone.ClipText);
            Assert.Single(Phone.Vibrations);
        }

        [Fact]
        public void WithNfcOffTheCameraReadsTheCard()
        {
            using var app = new AppRun();
            Phone.NfcEnabled = false;
            // With NFC off, Scan uses the camera; no card in front cancels it, so nothing is
            // stored and ScanPage stays. With a card in front, only number, expiry and name are
            // stored.
            app.Click("Scan");
            Assert.Empty(app.Settings.History);
            Assert.Equal("ScanPage", app.Top.GetType().Name);

            CrossPayCards.CardInFrontOfCamera = new CardInfo { CardNumber = "5500000000000004", HolderName = "JANE ROE", ExpirationDate = "11/28" };
            app.Click("Scan");

            Assert.Equal("5500000000000004|11/28|JANE ROE|||||||", Assert.Single(app.Settings.History).ToString());
            Assert.Contains("Card number: 5500000000000004\n", app.Text);
        }

        [Fact]
        public void ReadWithNeitherNumberNorIbanStoresNothing()
        {
            using var app = new AppRun();
            Phone.NfcEnabled = false;
            // A camera read with an empty number and no IBAN stores nothing.
            CrossPayCards.CardInFrontOfCamera = new CardInfo { CardNumber = "", HolderName = "JANE ROE", ExpirationDate = "11/28" };
            app.Click("Scan");

            Assert.Empty(app.Settings.History);
            Assert.Equal("ScanPage", app.Top.GetType().Name);
        }
    }
}
