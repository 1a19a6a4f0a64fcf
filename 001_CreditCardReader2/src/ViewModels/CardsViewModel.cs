/*
 * Keeps the list of stored cards in an observable collection. LoadItemsCommand refills it from the
 * data store, and so does every settings change. Tapping or selecting a card opens a modal
 * CardPage whose CardViewModel loads that card by its number. The add command navigates to the
 * edit page route. HasCards is derived from the collection and announced after each refill.
 */
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using CreditCardReader2.Views;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class CardsViewModel : BaseViewModel
    {
        private Card _selectedItem;

        public ObservableCollection<Card> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<Card> ItemTapped { get; }

        public bool HasCards => Items.Count > 0;

        public CardsViewModel()
        {
            Items = new ObservableCollection<Card>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<Card>(OnItemSelected);

            AddItemCommand = new Command(OnAddItem);
            
            settings = DependencyService.Get<ISettings>();
            // Removing before adding leaves one subscription for this instance, and each settings
            // change reloads the whole list.
            settings.SettingsChanged -= Settings_SettingsChanged;
            settings.SettingsChanged += Settings_SettingsChanged;
        }

        private async void Settings_SettingsChanged(object sender, EventArgs e)
        {
            await ExecuteLoadItemsCommand();
            OnPropertyChanged("HasCards");
            OnPropertyChanged("Items");
        }

        readonly ISettings settings;
		async Task ExecuteLoadItemsCommand()
        {
            // IsBusy is reset in finally, so a failed load, which is only written to debug output,
            // still clears it.
            IsBusy = true;

            try
            {
                var items = await DataStore.GetItemsAsync(true);
                // The clear-and-refill runs under a lock on this instance, so two overlapping
                // loads cannot interleave their adds once their awaits finish.
                lock (this)
                {
                    Items.Clear();
                    foreach (var item in items)
                    {
                        Items.Add(item);
                    }
                    OnPropertyChanged("HasCards");
                    OnPropertyChanged("Items");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only marks the list busy and clears the selection, so choosing the same card again
        /// counts as a change. Loading happens in ExecuteLoadItemsCommand.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedItem = null;
        }

        public Card SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // Opens the card page on every assignment, even when SetProperty found no change.
                // A null value returns early in OnItemSelected.
                OnItemSelected(value);
            }
        }

        public string ItemId
        {
            get;
            set;
        }
        async void OnAddItem(object obj)
        {
            await Shell.Current.GoToAsync(nameof(EditCardPage));
        }
        async void OnItemSelected(Card item)
        {
            if (item == null)
                return;

            try
            {
                // ItemId is set to the card number, so the number serves as the store key for
                // lookup and deletion.
                var page = new CardPage()
                {
                    BindingContext = new CardViewModel
                    {
                        ItemId = item.Number
                    }
                };

                await Shell.Current.Navigation.PushModalAsync(page);

                DependencyService.Get<ICardReader>().SetColor();
            }
            catch { }
        }
    }
}
