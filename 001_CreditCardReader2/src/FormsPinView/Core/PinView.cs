/*
 * Builds a PIN pad in code: a row of dot BoxViews above a four-row, three-column Grid of
 * PinItemView keys that all share one Command<string>. Each key press runs OnKey, which edits the
 * private digits list, repaints the dots through ShowDots and, once the list is full, calls
 * Validate. The digits list and the dot row are kept in step: CreateDots rebuilds both when
 * PinLength changes, and Clear empties the list after a failure or, when ClearAfterSuccess is
 * true, after a success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace FormsPinView.Core
{
    /// <summary>
    /// A PIN entry: a dot per digit over a keypad of 0 to 9 and a delete key. When PinLength
    /// digits are in, Validator decides: success raises Success and runs SuccessCommand, failure
    /// runs ErrorCommand and clears the digits.
    /// </summary>
    public class PinView : StackLayout
    {
        /// <summary>
        /// Serves as both the delete key's label and its command parameter, so OnKey recognises
        /// delete by comparing with it.
        /// </summary>
        const string DeleteKey = "⌫";
        static readonly Color FilledColor = Color.FromHex("#0086DC");
        static readonly Color EmptyColor = Color.FromHex("#D8D8DE");

        /// <summary>
        /// Changing PinLength rebuilds the dots and drops any digits already keyed; the default is
        /// 4.
        /// </summary>
        public static readonly BindableProperty PinLengthProperty = BindableProperty.Create(nameof(PinLength), typeof(int), typeof(PinView), 4, propertyChanged: (bindable, oldValue, newValue) => ((PinView)bindable).CreateDots());
        /// <summary>
        /// Gets the keyed digits in order; a null Validator or a false result counts as a wrong
        /// PIN.
        /// </summary>
        public static readonly BindableProperty ValidatorProperty = BindableProperty.Create(nameof(Validator), typeof(Func<IList<char>, bool>), typeof(PinView), null);
        public static readonly BindableProperty ClearAfterSuccessProperty = BindableProperty.Create(nameof(ClearAfterSuccess), typeof(bool), typeof(PinView), true);
        public static readonly BindableProperty ErrorCommandProperty = BindableProperty.Create(nameof(ErrorCommand), typeof(ICommand), typeof(PinView), null);
        public static readonly BindableProperty SuccessCommandProperty = BindableProperty.Create(nameof(SuccessCommand), typeof(ICommand), typeof(PinView), null);

        /// <summary>
        /// Keyed digits, never more than PinLength; Validator is handed this list itself.
        /// </summary>
        readonly List<char> digits = new List<char>();
        readonly StackLayout dots = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 20 };

        public event EventHandler Success;

        public int PinLength
        {
            get { return (int)GetValue(PinLengthProperty); }
            set { SetValue(PinLengthProperty, value); }
        }

        public Func<IList<char>, bool> Validator
        {
            get { return (Func<IList<char>, bool>)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        public bool ClearAfterSuccess
        {
            get { return (bool)GetValue(ClearAfterSuccessProperty); }
            set { SetValue(ClearAfterSuccessProperty, value); }
        }

        public ICommand ErrorCommand
        {
            get { return (ICommand)GetValue(ErrorCommandProperty); }
            set { SetValue(ErrorCommandProperty, value); }
        }

        public ICommand SuccessCommand
        {
            get { return (ICommand)GetValue(SuccessCommandProperty); }
            set { SetValue(SuccessCommandProperty, value); }
        }

        public PinView()
        {
            Spacing = 30;
            Children.Add(dots);

            var keypad = new Grid { RowSpacing = 10, ColumnSpacing = 20, HorizontalOptions = LayoutOptions.Center };
            var keyCommand = new Command<string>(OnKey);
            // Phone keypad order: 1 to 9, then 0 in the middle of the last row with delete beside it.
            var keys = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", null, "0", DeleteKey };
            // Slot i goes to column i % 3 and row i / 3: "0" at index 10 lands in row 3, column 1,
            // and the null at index 9 leaves row 3, column 0 empty.
            for (var i = 0; i < keys.Length; i++)
            {
                if (keys[i] != null)
                    keypad.Children.Add(new PinItemView { Text = keys[i], Command = keyCommand, CommandParameter = keys[i] }, i % 3, i / 3);
            }
            Children.Add(keypad);

            // The default PinLength raises no property change, so the first dots are built here.
            CreateDots();
        }

        void CreateDots()
        {
            // Digits are cleared with the dots so the filled count never exceeds the new dot
            // count.
            digits.Clear();
            dots.Children.Clear();
            for (var i = 0; i < PinLength; i++)
                dots.Children.Add(new BoxView { WidthRequest = 16, HeightRequest = 16, CornerRadius = 8 });
            ShowDots();
        }

        void ShowDots()
        {
            // Dots before digits.Count are filled: with 2 of 4 digits keyed, dots 0 and 1 take
            // FilledColor and dots 2 and 3 EmptyColor.
            for (var i = 0; i < dots.Children.Count; i++)
                ((BoxView)dots.Children[i]).Color = i < digits.Count ? FilledColor : EmptyColor;
        }

        void OnKey(string key)
        {
            if (key == DeleteKey)
            {
                if (digits.Count > 0)
                    digits.RemoveAt(digits.Count - 1);
            }
            else if (digits.Count < PinLength)
            {
                // Only the key text's first character is stored; each digit key's text is one
                // character.
                digits.Add(key[0]);
            }
            ShowDots();

            // A digit pressed while the list is already full, which can happen when
            // ClearAfterSuccess is false, adds nothing but runs Validate again.
            if (key != DeleteKey && digits.Count == PinLength)
                Validate();
        }

        void Validate()
        {
            if (Validator?.Invoke(digits) == true)
            {
                // Success is raised before SuccessCommand runs, and both happen while the digits
                // are still in place, since clearing comes last.
                Success?.Invoke(this, EventArgs.Empty);
                SuccessCommand?.Execute(null);
                if (ClearAfterSuccess)
                    Clear();
            }
            else
            {
                ErrorCommand?.Execute(null);
                // A wrong PIN is cleared whatever ClearAfterSuccess says, so the next try starts
                // with no digits.
                Clear();
            }
        }

        void Clear()
        {
            digits.Clear();
            ShowDots();
        }
    }
}
