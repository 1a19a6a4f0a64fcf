/*
 * Base for the app's view models. It holds the shared IsBusy and Title state and resolves the card
 * store through DependencyService. Setters go through SetProperty, and derived values are
 * announced with OnPropertyChanged.
 */
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Models;
using CreditCardReader2.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        string title = string.Empty;

        /// <summary>
        /// Each instance gets its own command. It closes the top modal page, and any exception,
        /// such as when no modal page is open, is swallowed.
        /// </summary>
        public Command BackCommand { get; set; } = new Command(async () =>
        {
            try
            {
                await Shell.Current.Navigation.PopModalAsync();
            }
            catch { }
        });

		public BaseViewModel()
		{
			
		}
		
        public IDataStore<Card, TransactionLogRecord> DataStore => DependencyService.Get<IDataStore<Card, TransactionLogRecord>>();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            // An equal value returns false with no onChanged call and no event. Otherwise the
            // field is written, onChanged runs, and then PropertyChanged fires, so handlers
            // already see the new value.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
