/*
 * Holds the three bindable values a keypad key needs: the label shown, the command run on tap and
 * the parameter passed with it. PinView gives every key the same command and the key's own text as
 * parameter, so that command tells keys apart by the parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FormsPinView.Core
{
    /// <summary>
    /// A key of the PIN keypad; each platform draws it natively and runs Command when it is
    /// tapped.
    /// </summary>
    public class PinItemView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PinItemView), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PinItemView), null);
        /// <summary>
        /// Object-typed, so any value can be bound; PinView sets it to the key's text, and it is
        /// null by default.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PinItemView), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
