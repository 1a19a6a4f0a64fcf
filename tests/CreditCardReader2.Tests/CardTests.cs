/*
 * Drives the card screens through AppRun as a user would: adding cards by hand, opening a card's
 * page, editing, deleting, discarding a freshly tapped card, and the expiring-card popup at start.
 * Cards come from typed fields or from a ContactlessCard tap, which stores the card and its log at
 * once. Assertions read the dumped screen text, the top page's type name and the saved ISettings
 * lists.
 */
using System;
using System.Linq;
using AndroidStandIn;
using Xamarin.Forms;
using Xunit;

namespace CreditCardReader2.Tests
{
    public class CardTests
    {
        /// <summary>
        /// Taps a card carrying one log entry, which stores it and opens the editor, then saves to
        /// leave the editor with one card and one transaction in settings.
        /// </summary>
        static AppRun WithScannedCard()
        {
            var app = new AppRun();
            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA")
            {
                Log = { new ContactlessCard.LogEntry(1250, 978, new DateTime(2026, 11, 2, 14, 5, 0)) }
            });
            app.Click("Save card");
            return app;
        }

        /// <summary>
        /// Selecting an entry in the Cards tab's list opens that card's page. Entries follow the
        /// order cards were saved, so index 1 is the second card saved, as the deletion test relies
        /// on.
        /// </summary>
        static void OpenCard(AppRun app, int index = 0)
        {
            app.Tab("Cards");
            app.All<CollectionView>().Single().SelectedItem = ((System.Collections.IList)app.All<CollectionView>().Single().ItemsSource)[index];
        }

        [Fact]
        public void CardAddedByHandOnTheScanPageIsSavedOnlyWithNumberAndExpiry()
        {
            using var app = new AppRun();
            app.Click("Add manually");
            Assert.Contains("Add New Card", app.Text);
            // Save stays disabled until both number and expiry are filled; a number alone is not
            // enough.
            Assert.Contains("[Save card (disabled)]", app.Text);

            app.Type("Card number", "5500000000000004");
            Assert.Contains("[Save card (disabled)]", app.Text);
            app.Type("Expiry date", "11/28");
            app.Click("Save card");

            Assert.Equal("ScanPage", app.Top.GetType().Name);
            app.Tab("Cards");
            // A hand-added card gets the blue colour and the unknown-type image, and its empty
            // description leaves two spaces before the last four digits.
            Assert.Contains("- <card_blue.png> <card_other.png>  *0004 Expires on: 11/28", app.Text);
        }

        [Fact]
        public void CardsTabAddsACardInAModalEditor()
        {
            using var app = new AppRun();
            app.Tab("Cards");
            Assert.Contains("No cards yet.", app.Text);

            // The plus icon opens the editor as a modal page; saving closes it back to CardsPage.
            app.Tap("icon_plus.png");
            Assert.Contains("[Modal] EditCardPage", app.Text);
            app.Type("Card number", "340000000000009");
            app.Type("Expiry date", "01/30");
            app.Type("Card description", "Travel");
            app.Click("Save card");

            Assert.Equal("CardsPage", app.Top.GetType().Name);
            Assert.Contains("- <card_blue.png> <logo_mastercard.png> Travel *0009 Expires on: 01/30", app.Text);
            Assert.DoesNotContain("No cards yet.", app.Text);
        }

        [Fact]
        public void CardPageShowsEveryFieldAndCopiesOne()
        {
            using var app = WithScannedCard();
            OpenCard(app);

            Assert.Equal("CardPage", app.Top.GetType().Name);
            // The number shows grouped in fours, and the transactions entry appears because the
            // tap brought a log.
            foreach (var shown in new[] { "4111  1111  1111  1111", "Card number:\n  4111111111111111", "Expiry date:\n  03/27", "Cardholder name:\n  DOE/JOHN", "Card type:\n  Visa", "<card_blue.png>", "<logo_visa_white.png>", "View card transactions" })
                Assert.Contains(shown, app.Text);

            // The third copy icon belongs to the cardholder name, after number and expiry; copying
            // also vibrates once.
            app.Tap("icon_copy.png", 2);
            Assert.Equal("DOE/JOHN", Phone.ClipText);
            Assert.Single(Phone.Vibrations);
        }
    
        [Fact]
        public void OpenCardPageShowsTheLogThatATapOfItsCardBrings()
        {
            using var app = new AppRun();
            app.Click("Add manually");
            app.Type("Card number", "4111111111111111");
            app.Type("Expiry date", "03/27");
            app.Click("Save card");
            OpenCard(app);
            // A card typed in by hand has no log, so its page offers no transactions.
            Assert.DoesNotContain("View card transactions", app.Text);

            // Tapping the same card while its page is open stores the tap's log for it; after the
            // editor is saved, that page is back on top and now offers the log.
            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA") { Log = { new ContactlessCard.LogEntry(1250, 978, new DateTime(2026, 11, 2, 14, 5, 0)) } });
            app.Click("Save card");

            Assert.Equal("CardPage", app.Top.GetType().Name);
            Assert.Contains("View card transactions", app.Text);
        }

        [Fact]
        public void EditChangesTypeColourAndNumberAndCarriesTheTransactions()
        {
            using var app = WithScannedCard();
            OpenCard(app);
            app.Click("Edit");
            Assert.Contains("Card number: 4111111111111111", app.Text);

            // The first dropdown arrow opens the type popup and the second the colour popup;
            // tapping an image picks that value and closes the popup, so the next Tap searches the
            // editor again.
            app.Tap("dropdown_arrow.png", 0);
            Assert.Equal("CardTypePopUp", app.Top.GetType().Name);
            app.Tap("logo_amex.png");
            app.Tap("dropdown_arrow.png", 1);
            Assert.Equal("ColorPopUp", app.Top.GetType().Name);
            app.Tap("card_red.png");
            Assert.Contains("Card type: American Express", app.Text);
            Assert.Contains("Card color: Red", app.Text);
            app.Type("Card number", "4000000000000002");
            app.Click("Save card");

            // The card's string joins its fields with '|': the edited number, type and colour
            // replace theirs, while the seventh field keeps the brand the tap reported. The one
            // transaction follows the card to its new number.
            Assert.Equal("4000000000000002|03/27|DOE/JOHN|American Express||Red|VISA|||", Assert.Single(app.Settings.History).ToString());
            Assert.Equal("4000000000000002", Assert.Single(app.Settings.Transactions).Card);
        }

        [Fact]
        public void DeleteAsksFirstAndTakesTheTransactionsAlong()
        {
            using var app = WithScannedCard();
            OpenCard(app);
            app.Click("Delete");
            // Answering no keeps the card and its page; yes removes the card with its transactions
            // and returns to the empty Cards tab.
            Assert.Equal("Are you sure you want to delete this card?", app.Alert.Message);
            app.Alert.Answer(false);
            Assert.Single(app.Settings.History);
            Assert.Equal("CardPage", app.Top.GetType().Name);

            app.Click("Delete");
            app.Alert.Answer(true);

            Assert.Empty(app.Settings.History);
            Assert.Empty(app.Settings.Transactions);
            Assert.Equal("CardsPage", app.Top.GetType().Name);
            Assert.Contains("No cards yet.", app.Text);
        }

        [Fact]
        public void EditorDiscardDeletesTheScannedCardAfterConfirmation()
        {
            // A tap stores the card at once, so Discard in the editor deletes that stored card
            // after confirmation.
            using var app = new AppRun();
            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA"));
            app.Click("Discard");
            app.Alert.Answer(true);

            Assert.Empty(app.Settings.History);
            Assert.Equal("ScanPage", app.Top.GetType().Name);
        }

        [Fact]
        public void DeletingACardLeavesAnotherCardsOpenPage()
        {
            // Opens the second card's page, then taps the first card again and discards it from
            // the editor; the second card's page stays on top.
            using var app = WithScannedCard();
            app.TapCard(new ContactlessCard("5500000000000004", "11/28", "JANE ROE", "MASTERCARD"));
            app.Click("Save card");
            OpenCard(app, 0);
            app.Back();
            OpenCard(app, 1);

            app.TapCard(new ContactlessCard("4111111111111111", "03/27", "DOE/JOHN", "VISA"));
            app.Click("Discard");
            app.Alert.Answer(true);

            Assert.Equal("5500000000000004", Assert.Single(app.Settings.History).Number);
            Assert.Equal("CardPage", app.Top.GetType().Name);
            Assert.Contains("5500  0000  0000  0004", app.Text);
        }

        [Fact]
        public void ExpiredCardGetsItsPopupAndItsEditOpensTheEditor()
        {
            using var app = new AppRun();
            // One card with an expiry long past and one expiring this month, each added by hand.
            foreach (var expiry in new[] { "01/20", DateTime.Now.ToString("MM/yy") })
            {
                app.Click("Add manually");
                app.Type("Card number", expiry == "01/20" ? "5500000000000004" : "4111111111111111");
                app.Type("Expiry date", expiry);
                app.Click("Save card");
            }

            // After the restart one popup lies over the shown page, listing the past card by its
            // last four digits and expiry.
            app.Restart();
            Assert.Equal("ExpiringCardPopUp", app.Top.GetType().Name);
            Assert.Single(Screen.Over);
            Assert.Contains(" *0004\n  Expiry date: 01/20", app.Text);

            // Edit in the popup closes it and opens that card's editor.
            app.Click("Edit");
            Assert.Equal("EditCardPage", app.Top.GetType().Name);
            Assert.Contains("Card number: 5500000000000004", app.Text);
            Assert.DoesNotContain("ExpiringCardPopUp", app.Text);
        }
    }
}
