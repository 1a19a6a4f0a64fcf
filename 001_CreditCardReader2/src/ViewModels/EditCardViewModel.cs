/*
 * Backs the edit page for creating or changing a card. Number, name, dates and codes are bound
 * fields, while brand and colour are kept both as image file names for display and as description
 * strings for storage. The pickers open popups, and the ChangeType and ChangeColor messages, whose
 * payload is a file name, are mapped to descriptions here. SetCardType and SetColor do the reverse
 * mapping when a stored card is opened for editing. Save writes every field to the store under Id
 * and closes the page, and it is enabled only while the number and expiry are non-blank.
 */
using CreditCardReader2.Models;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class EditCardViewModel : BaseViewModel
    {
        string text;
        string description;
        string userDesc;
        string colorDescription;
        string typeDescription;
        string card;
        string name;
        string expDate;
        string emergency;
        string cvc;
        string pin;
        string notes;

        public FileImageSource CardImage { get; set; } = new FileImageSource { File = "card_blue.png" };
        public FileImageSource CardType { get; set; } = new FileImageSource { File = "logo_mastercard.png" };

        public EditCardViewModel()
        {
            // ValidateSave is the CanExecute check for SaveCommand.
            SaveCommand = new Command(OnSave, ValidateSave);
            CancelCommand = new Command(OnCancel);
            // Any property change re-evaluates Save's CanExecute, so the command becomes enabled
            // once both Card and ExpDate hold non-blank text. Those two setters raise their
            // notifications by hand, which drives this.
            this.PropertyChanged +=
                (_, __) => SaveCommand.ChangeCanExecute();

            // Subscribed with this instance as subscriber. The payload is an image file name,
            // which is shown directly and mapped to the colour name that Save stores and SetColor
            // reads back; for example, "card_red.png" becomes "Red".
            MessagingCenter.Subscribe<ColorPopUp, string>(this, "ChangeColor", (colorPopUp, color) =>
            {
                CardImage = new FileImageSource { File = color };

                OnPropertyChanged("CardImage");

                switch (color)
                {
                    case "card_grey.png":
                        colorDescription = "Gray";
                        break;
                    case "card_black.png":
                        colorDescription = "Black";
                        break;
                    case "card_yellow.png":
                        colorDescription = "Yellow";
                        break;
                    case "card_peach.png":
                        colorDescription = "Peach";
                        break;
                    case "card_red.png":
                        colorDescription = "Red";
                        break;
                    case "card_pink.png":
                        colorDescription = "Pink";
                        break;
                    case "card_green.png":
                        colorDescription = "Green";
                        break;
                    case "card_turq.png":
                        colorDescription = "Turquiose";
                        break;
                    // An unknown file name is still displayed, but it is recorded as the default
                    // label, which SetColor later turns into the blue image.
                    default:
                        colorDescription = "Light blue (Default)";
                        break;
                }

                OnPropertyChanged("ColorDescription");
            });

            // Follows the same pattern for the brand. The logo file name is displayed and mapped
            // to the label saved as the card's Desc, and SetCardType later recovers the logo from
            // that label by substring match.
            MessagingCenter.Subscribe<CardTypePopUp, string>(this, "ChangeType", (cardTypePopUp, type) =>
            {
                CardType = new FileImageSource { File = type };

                OnPropertyChanged("CardType");

                switch (type)
                {
                    case "logo_visa_white.png":
                        typeDescription = "Visa";
                        break;
                    case "logo_mastercard.png":
                        typeDescription = "Mastercard";
                        break;
                    case "logo_maestro.png":
                        typeDescription = "Maestro";
                        break;
                    case "logo_amex.png":
                        typeDescription = "American Express";
                        break;
                    case "logo_discover.png":
                        typeDescription = "Discover";
                        break;
                    default:
                        // Unrecognised file names, including the generic card image, become
                        // "Other", which SetCardType maps back to the generic image.
                        typeDescription = "Other";
                        break;
                }

                OnPropertyChanged("TypeDescription");
            });

            // These labels match the initial CardImage and CardType files, so a card saved without
            // picking anything stores descriptions that map back to the same two images.
            colorDescription = "Light blue (Default)";
            typeDescription = "Mastercard";
        }

        /// <summary>
        /// Uses the same keyword order as on the card page, with the first match winning, but
        /// raises no change notifications. The card page calls it while building this view model,
        /// before the new page takes it as BindingContext.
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
        }
        /// <summary>
        /// Turns a stored colour name into its image, the reverse of the ChangeColor mapping above.
        /// Names must match exactly, including case, and no notifications are raised.
        /// </summary>
        public void SetColor(string color)
        {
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
                    // Unknown, null or empty colours get the default label, so saving again stores
                    // that label instead of the original value.
                    color = "Light blue (Default)";
                    break;
            }

            colorDescription = color;
        }

        /// <summary>
        /// Can be a property initializer because it uses no instance members. The ChangeType
        /// subscription handles messages sent with a CardTypePopUp as sender.
        /// </summary>
        public Command PickTypeCommand { get; } = new Command(async () =>
        {
            try
            {
                await Xamarin.Forms.Shell.Current.Navigation.PushPopupAsync(new CardTypePopUp());
            }
            catch { }
        });
        /// <summary>
        /// Created lazily in the getter because the lambda reads CardImage, and a property
        /// initializer cannot refer to the instance. The current image is handed to the popup when
        /// it opens.
        /// </summary>
        public Command PickColorCommand
        {
            get
            {
                if (pickColorCommand == null)
                {
                    pickColorCommand = new Command(async () =>
                    {
                        try
                        {
                            await Xamarin.Forms.Shell.Current.Navigation.PushPopupAsync(new ColorPopUp(CardImage));
                        }
                        catch { }
                    });
                }

                return pickColorCommand;
            }
        }
        /// <summary>
        /// Applies the same purchase gate as on the card page, with settings resolved on each run.
        /// The purchase steps sit outside the try that guards opening the page.
        /// </summary>
        public Command TransactionsCommand
        {
            get
            {
                if (transactionsCommand == null)
                {
                    transactionsCommand = new Command(async () =>
                    {
                        var settings = DependencyService.Get<Interfaces.ISettings>();

                        if (!settings.IsTransactions)
                        {
                            bool done = await PaymentService.MakePurchase("advopt");

                            if (done)
                            {
                                settings.IsTransactions = true;
                                await settings.SaveSettings();

                                Device.BeginInvokeOnMainThread(() => {
                                    try
                                    {
                                        Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Thank you for your purchase! Recent transactions are now available.", "OK");
                                    }
                                    catch { }
                                });
                            }
                            else
                            {
                                return;
                            }
                        }

                        try
                        {
                            // Keyed by Id, which the card page sets from its own ItemId.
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

                            DependencyService.Get<Interfaces.ICardReader>().SetColor();
                        }
                        catch { }
                    });
                }

                return transactionsCommand;
            }
        }
        /// <summary>
        /// Closes the topmost popup first, then opens another EditCardPage bound to this same
        /// instance, so both pages share one set of values.
        /// </summary>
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
                            await Shell.Current.Navigation.PopPopupAsync();
                            var page = new EditCardPage()
                            {
                                BindingContext = this
                            };

                            await Shell.Current.Navigation.PushModalAsync(page);

                            DependencyService.Get<Interfaces.ICardReader>().SetColor();
                        }
                        catch { }
                    });
                }

                return editCommand;
            }
        }

        /// <summary>
        /// CardDesc and Id are plain auto-properties with no notifications. Id is the store key
        /// used by Save, Cancel and HasTransactions.
        /// </summary>
        public string CardDesc { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Groups digits the same way as the card page, so "123456789" becomes "1234  5678  9".
        /// Fewer than four characters, or a null Card, give an empty string.
        /// </summary>
        public string CardWithSpaces
        {
            get
            {
                string cardWithSpaces = string.Empty;

                try
                {
                    if (Regex.IsMatch(Card, ".{4}"))
                    {
                        int i = 0;
                        foreach (Match match in Regex.Matches(Card, ".{4}"))
                        {
                            cardWithSpaces += match.Value + "  ";
                            i += 4;
                        }

                        cardWithSpaces += Card.Substring(i);
                    }
                }
                catch { }

                return cardWithSpaces;
            }
        }
        /// <summary>
        /// The setter notifies even for an unchanged value, and it also announces CardWithSpaces,
        /// which is computed from this field.
        /// </summary>
        public string Card
        {
            get
            {
                return card;
            }
            set
            {
                card = value;
                OnPropertyChanged("Card");
                OnPropertyChanged("CardWithSpaces");
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public string ExpDate
        {
            get
            {
                return expDate;
            }
            set
            {
                expDate = value;
                OnPropertyChanged("ExpDate");
            }
        }
        public string UserDesc
        {
            get
            {
                return userDesc;
            }
            set
            {
                userDesc = value;
                OnPropertyChanged("UserDesc");
            }
        }
        public string ColorDescription => colorDescription;
        public string TypeDescription => typeDescription;
        /// <summary>
        /// For a screen width of 480 this gives 250, and the height grows in proportion to the
        /// width.
        /// </summary>
        public double AutoscaledCardHeight
        {
            get { return (250 * App.ScreenWidth / 480); }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, and all other fields are optional for saving.
        /// </summary>
        bool ValidateSave()
        {
            return !String.IsNullOrWhiteSpace(card)
                && !String.IsNullOrWhiteSpace(expDate);
        }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }
        public string Emergency
        {
            get => emergency;
            set => SetProperty(ref emergency, value);
        }
        public string CVC
        {
            get => cvc;
            set => SetProperty(ref cvc, value);
        }
        public string Pin
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }
        public string Notes
        {
            get => notes;
            set => SetProperty(ref notes, value);
        }
        /// <summary>
        /// Queried from the store on every read.
        /// </summary>
        public bool HasTransactions => DataStore.HasTransactions(Id);

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        /// <summary>
        /// Copies the CommandParameter text and vibrates. Any exception, such as one from a null
        /// parameter, is swallowed.
        /// </summary>
        public Command CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new Command((param) =>
                    {
                        try
                        {
                            DependencyService.Get<Interfaces.ICardReader>().Copy(param.ToString());
                            DependencyService.Get<Interfaces.ICardReader>().Vibrate();
                        }
                        catch { }
                    });
                }

                return copyCommand;
            }
        }
        Command pickColorCommand;
        Command transactionsCommand;
        Command copyCommand;
        Command editCommand;

        /// <summary>
        /// Asks the user to confirm deleting the card. On confirmation it deletes the entry under
        /// Id and closes the page; on refusal it does nothing.
        /// </summary>
        private async void OnCancel()
        {
            try
            {
                var confirm = await Shell.Current.DisplayAlert("Delete card", "Are you sure you want to delete this card?", "Delete", "Cancel");

                if (confirm)
                {
                    await DataStore.DeleteItemAsync(Id);

                    await Shell.Current.Navigation.PopModalAsync();
                }
            }
            catch { }
        }

        private async void OnSave()
        {
            try
            {
                // Colour and brand are saved as their description strings, not file names, so
                // SetColor and SetCardType can map them back on load. Pipes separate the stored
                // fields, so they are removed from what was typed, as from a scanned card.
                var card = new Card
                {
                    Id = this.Id,
                    Number = this.card?.Replace("|", ""),
                    Name = this.name?.Replace("|", ""),
                    ExpDate = this.expDate?.Replace("|", ""),
                    Desc = typeDescription,
                    UserDesc = this.userDesc?.Replace("|", ""),
                    Emergency = this.emergency?.Replace("|", ""),
                    Color = this.colorDescription,
                    CVC = this.cvc?.Replace("|", ""),
                    Pin = this.pin?.Replace("|", ""),
                    Notes = this.notes?.Replace("|", "")
                };

                // Pops only after the update completes. If either await throws, the exception is
                // swallowed and the page stays open with its values.
                await DataStore.UpdateItemAsync(card);

                await Shell.Current.Navigation.PopModalAsync();
            }
            catch { }
        }
    }
}
