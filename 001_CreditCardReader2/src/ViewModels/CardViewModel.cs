/*
 * Shows one stored card. Assigning ItemId, whether from a Shell query parameter or from the list
 * page, reloads the card from the data store and fills the display properties, brand logo and card
 * image. Edit copies these fields into a new EditCardViewModel on a modal EditCardPage. Delete
 * removes the card by ItemId and closes the page. Transactions checks a purchased-settings flag
 * and may run a purchase before opening the transactions page. A settings change reloads the same
 * card, and a failed load closes the modal page.
 */
using CreditCardReader2.Interfaces;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    /// <summary>
    /// Lets Shell navigation with an ItemId query parameter set ItemId, and setting it triggers
    /// LoadItemId.
    /// </summary>
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
    public class CardViewModel : BaseViewModel
    {
        /// <summary>
        /// itemId is the key used for store lookups and deletion, while id holds the loaded card
        /// number.
        /// </summary>
        string itemId;
        string id;

        string text;
        string description;
        string exp;
        string cardDesc;
        string userDesc;
        string emergency;
        string typeDescription;
        string color;
        string colorDescription;
        string cvc;
        string pin;
        string notes;

        /// <summary>
        /// These defaults show until LoadItemId runs SetColor and SetCardType, which replace both
        /// images.
        /// </summary>
        public FileImageSource CardImage { get; set; } = new FileImageSource { File = "card_blue.png" };
        public FileImageSource CardType { get; set; } = new FileImageSource { File = "logo_mastercard.png" };

        Command editCommand;
        Command deleteCommand;
        Command transactionsCommand;
		Command copyCommand;
		readonly ISettings settings;

		public CardViewModel()
		{
			settings = DependencyService.Get<ISettings>();
			// Removing the handler is a no-op on a new instance, so this leaves exactly one
			// subscription of this instance's handler.
			settings.SettingsChanged -= Settings_SettingsChanged;
			settings.SettingsChanged += Settings_SettingsChanged;
		}

		/// <summary>
		/// Does nothing before ItemId has been set. After that it reloads the same card, so the
		/// page shows the current stored values.
		/// </summary>
		internal void Settings_SettingsChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(itemId))
				LoadItemId(itemId);
		}

		/// <summary>
		/// Notified on every load, as the grouped number and the transactions flag are read from
		/// it and the log may have changed while the number did not.
		/// </summary>
		public string Id
		{
			get { return id; }
			set
			{
				id = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(IdWithSpaces));
				OnPropertyChanged(nameof(HasTransactions));
			}
		}
		/// <summary>
		/// Groups the number in blocks of four separated by two spaces and appends any remainder.
		/// For example, "1234567890123" gives "1234  5678  9012  3", and 16 characters end with two
		/// trailing spaces. Fewer than four characters give an empty string, and a null Id makes
		/// Regex throw, which is caught and also yields an empty string.
		/// </summary>
		public string IdWithSpaces
        {
            get
            {
                string cardWithSpaces = string.Empty;

                try
                {
                    if (Regex.IsMatch(Id, ".{4}"))
                    {
                        int i = 0;
                        foreach (Match match in Regex.Matches(Id, ".{4}"))
                        {
                            cardWithSpaces += match.Value + "  ";
                            // i counts the characters consumed, so the tail left after the last
                            // full block can be taken with Substring.
                            i += 4;
                        }

                        cardWithSpaces += Id.Substring(i);
                    }
                }
                catch { }

                return cardWithSpaces;
            }
        }
        /// <summary>
        /// Scales with screen width, for example 250 * 960 / 480 = 500 for a width of 960.
        /// </summary>
        public double AutoscaledCardHeight
        {
            get { return (250 * App.ScreenWidth / 480); }
        }

        public Command EditCommand
        {
            get
            {
                if (editCommand == null)
                {
                    editCommand = new Command(async () =>
                    {
                        try
                        {
                            // A separate view model is built, so edits on that page do not touch
                            // this one. This page shows them only after it reloads from the store.
                            EditCardViewModel card = new EditCardViewModel();

                            // On the edit model, Id is the store key and Card is the number, which
                            // is the reverse of this class's Id.
                            card.Id = ItemId;
                            card.Card = Id;
                            card.Name = text;
                            card.Emergency = emergency;
                            card.ExpDate = exp;
                            card.UserDesc = userDesc;
                            // Brand and colour are passed as stored description strings, and the
                            // edit model's own SetCardType and SetColor map them to images.
                            card.SetCardType(description);
                            card.SetColor(color);
                            card.CVC = cvc;
                            card.Pin = pin;
                            card.Notes = notes;
                            var page = new EditCardPage()
                            {
                                BindingContext = card
                            };

                            await Shell.Current.Navigation.PushModalAsync(page);

                            DependencyService.Get<ICardReader>().SetColor();
                        }
                        catch { }
                    });
                }

                return editCommand;
            }
        }
        public Command DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new Command(async () =>
                    {
                        // The confirmation is asked outside the try, and only failures of the
                        // delete and the page close are swallowed.
                        var confirm = await Shell.Current.DisplayAlert("Delete card", "Are you sure you want to delete this card?", "Delete", "Cancel");

                        if (confirm)
                        {
                            try
                            {
                                // Deletes by ItemId, the store key. If deletion throws, the page
                                // is not closed.
                                await DataStore.DeleteItemAsync(ItemId);

                                await Shell.Current.Navigation.PopModalAsync();
                            }
                            catch { }
                        }
                    });
                }

                return deleteCommand;
            }
        }
        public Command TransactionsCommand
        {
            get
            {
                if (transactionsCommand == null)
                {
                    transactionsCommand = new Command(async () =>
                    {
                        try
                        {
                            // The purchase is offered only while IsTransactions is false. Once
                            // bought, the flag is saved and later taps go straight to the page.
                            if (!settings.IsTransactions)
                            {
                                // A false result returns below without opening the transactions
                                // page.
                                bool done = await PaymentService.MakePurchase("advopt");

                                if (done)
                                {
                                    settings.IsTransactions = true;
                                    await settings.SaveSettings();

                                    // The thank-you alert is posted to the main thread and not
                                    // awaited, so the command goes on to open the page without
                                    // waiting for the alert to be dismissed.
                                    Device.BeginInvokeOnMainThread(() => {
                                        Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Thank you for your purchase! Recent transactions are now available.", "OK");
                                    });
                                }
                                else
                                {
                                    return;
                                }
                            }

                            // Keyed by Id, the card number. Init is awaited before the page is
                            // created, so the page is bound to data that has already loaded.
                            TransactionsViewModel transactionsViewModel = new TransactionsViewModel
                            {
                                ItemId = this.Id
                            };

                            await transactionsViewModel.Init();

                            var page = new TransactionsPage
                            {
                                ViewModel = transactionsViewModel,
                                BindingContext = transactionsViewModel
                            };

                            await Shell.Current.Navigation.PushModalAsync(page);

                            DependencyService.Get<ICardReader>().SetColor();
                        }
                        catch { }
                    });
                }

                return transactionsCommand;
            }
        }
        public Command CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    // The CommandParameter must be non-null, because the text of its ToString is
                    // what gets copied before the vibration.
                    copyCommand = new Command((param) =>
                    {
                        DependencyService.Get<ICardReader>().Copy(param.ToString());
                        DependencyService.Get<ICardReader>().Vibrate();
                    });
                }

                return copyCommand;
            }
        }

        /// <summary>
        /// Asks the store on every read. The Id setter announces this property, so bindings query
        /// it again after each load.
        /// </summary>
        public bool HasTransactions => DataStore.HasTransactions(Id);

        public string Color
        {
            get => color;
            set => SetProperty(ref color, value);
        }
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
        public string Exp
        {
            get { return exp; }
            set { SetProperty(ref exp, value); }
        }
        public string CardDesc
        {
            get { return cardDesc; }
            set { SetProperty(ref cardDesc, value); }
        }
        public string UserDesc
        {
            get { return userDesc; }
            set { SetProperty(ref userDesc, value); }
        }
        public string Emergency
        {
            get { return emergency; }
            set { SetProperty(ref emergency, value); }
        }
        public string CVC
        {
            get { return cvc; }
            set { SetProperty(ref cvc, value); }
        }
        public string Pin
        {
            get { return pin; }
            set { SetProperty(ref pin, value); }
        }
        public string Notes
        {
            get { return notes; }
            set { SetProperty(ref notes, value); }
        }
        /// <summary>
        /// Every assignment starts a reload, even with an unchanged value. The reload is
        /// asynchronous, so the setter returns before the fields are filled.
        /// </summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
                LoadItemId(value);
            }
        }
        public string TypeDescription => typeDescription;
        public string ColorDescription => colorDescription;

        /// <summary>
        /// As an async void method, callers cannot await it, and the properties fill in once the
        /// lookup completes. Any exception, including the NullReferenceException thrown when the
        /// lookup yields null, closes the modal page instead of showing an empty card.
        /// </summary>
        public async void LoadItemId(string itemId)
        {
            try
            {
                var item = await DataStore.GetItemAsync(itemId);
                Id = item.Number;
                Text = item.Name;
                Description = item.Desc;
                UserDesc = item.UserDesc;
                Exp = item.ExpDate;
                Emergency = item.Emergency;
                // A null colour is stored as an empty string. SetColor below receives item.Color
                // itself, and both null and empty fall to the default image.
                Color = string.IsNullOrEmpty(item.Color) ? "" : item.Color;

                // Joined with one space. A null UserDesc concatenates as empty, which leaves a
                // leading space before the masked number.
                CardDesc = item.UserDesc + " " + item.MaskedNumber;

                CVC = item.CVC;
                Pin = item.Pin;
                Notes = item.Notes;

                SetCardType(item.Desc);

                SetColor(item.Color);
            }
            catch (Exception)
            {
                // The pop is guarded as well, because the load can fail when no modal page is on
                // the stack.
                try
                {
                    await Shell.Current.Navigation.PopModalAsync();
                }
                catch { }
            }
        }

        /// <summary>
        /// Maps a free-text brand description to a logo and label by case-insensitive substring
        /// checks in a fixed order, so the first matching keyword wins when a description contains
        /// several. Null, empty and unmatched text all give the generic image and "Other". The
        /// fifth branch accepts three keywords, including a shorter one on its own.
        /// </summary>
        public void SetCardType(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                CardType = new FileImageSource { File = "card_other.png" };
                typeDescription = "Other";
            }
            else if (description.ToLowerInvariant().Contains("visa"))
            {
                CardType = new FileImageSource { File = "logo_visa_white.png" };
                typeDescription = "Visa";
            }
            else if (description.ToLowerInvariant().Contains("mastercard"))
            {
                CardType = new FileImageSource { File = "logo_mastercard.png" };
                typeDescription = "Mastercard";
            }
            else if (description.ToLowerInvariant().Contains("maestro"))
            {
                CardType = new FileImageSource { File = "logo_maestro.png" };
                typeDescription = "Maestro";
            }
            else if (description.ToLowerInvariant().Contains("american express") || description.ToLowerInvariant().Contains("amex") || description.ToLowerInvariant().Contains("american"))
            {
                CardType = new FileImageSource { File = "logo_amex.png" };
                typeDescription = "American Express";
            }
            else if (description.ToLowerInvariant().Contains("discover"))
            {
                CardType = new FileImageSource { File = "logo_discover.png" };
                typeDescription = "Discover";
            }
            else
            {
                CardType = new FileImageSource { File = "card_other.png" };
                typeDescription = "Other";
            }

            // CardType is a plain auto-property with no notification, so both changes are
            // announced here by name.
            OnPropertyChanged("CardType");
            OnPropertyChanged("TypeDescription");
        }
        public void SetColor(string color)
        {
            // Matches exact, case-sensitive colour names as saved by the edit page. Anything else,
            // including null or empty, gets the default blue image.
            switch (color)
            {
                case "Gray":
                    CardImage = new FileImageSource { File = "card_grey.png" };
                    break;
                case "Black":
                    CardImage = new FileImageSource { File = "card_black.png" };
                    break;
                case "Yellow":
                    CardImage = new FileImageSource { File = "card_yellow.png" };
                    break;
                case "Peach":
                    CardImage = new FileImageSource { File = "card_peach.png" };
                    break;
                case "Red":
                    CardImage = new FileImageSource { File = "card_red.png" };
                    break;
                case "Pink":
                    CardImage = new FileImageSource { File = "card_pink.png" };
                    break;
                case "Green":
                    CardImage = new FileImageSource { File = "card_green.png" };
                    break;
                case "Turquiose":
                    CardImage = new FileImageSource { File = "card_turq.png" };
                    break;
                default:
                    CardImage = new FileImageSource { File = "card_blue.png" };
                    // Only the local parameter changes, so the displayed description becomes the
                    // default label while the stored colour is left as it was.
                    color = "Light blue (Default)";
                    break;
            }

            colorDescription = color;

            // CardImage and ColorDescription have no notifying setters, so both are raised by hand
            // after being set.
            OnPropertyChanged("CardImage");
            OnPropertyChanged("ColorDescription");
        }
    }
}
