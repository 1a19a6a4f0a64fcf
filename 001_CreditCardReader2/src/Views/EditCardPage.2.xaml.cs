/*
 * Builds the card editing page in code: a back button and title, a card preview with white text
 * over a bound card image, editable fields, a colour picker, Save and Discard buttons and an ad
 * banner, all inside a scroll view. Every shown value and action is a binding path or command name
 * resolved against the page's BindingContext, so the page holds no card data. The static helpers
 * build repeated pieces, and each field row pairs an entry bound to a path with a copy icon.
 */
using System.Xml.Serialization;
using Plugin.Fingerprint.Abstractions;
using CreditCardReader2.Controls;
using CreditCardReader2.Models;
using CreditCardReader2.Services;
using CreditCardReader2.ViewModels;
using Plugin.PayCards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditCardPage : ContentPage
    {
        static readonly Color AccentColor = Color.FromHex("#0086DC");
        /// <summary>
        /// The field background is applied to both the row layout and its entry, so the entry shows
        /// no separate box inside the row.
        /// </summary>
        static readonly Color FieldBackgroundColor = Color.FromHex("#F5F7F8");
        static readonly Color PlaceholderTextColor = Color.FromHex("#B8B9BA");
        static readonly Color DarkTextColor = Color.FromHex("#20213F");

        private Label lbTitle;

        private void InitializeComponent()
        {
            BackgroundColor = Color.White;
            Visual = VisualMarker.Material;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.LightGray });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(disabledState);
            var stateGroups = new VisualStateGroupList { commonStates };
            var buttonStyle = new Style(typeof(AutoScaleButton));
            buttonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = stateGroups });
            Resources.Add(buttonStyle);

            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 0)
            };
            var cardRow = new RowDefinition();
            cardRow.SetBinding(RowDefinition.HeightProperty, "AutoscaledCardHeight");
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(cardRow);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Back button
            var backGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 50,
                HeightRequest = 50,
                Margin = new Thickness(0, 20, 0, 20)
            };
            var backGridTap = new TapGestureRecognizer();
            backGridTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backGrid.GestureRecognizers.Add(backGridTap);
            var backImage = new Image
            {
                Source = "back_arrow_black.png",
                WidthRequest = 25,
                HeightRequest = 25,
                MinimumWidthRequest = 25,
                MinimumHeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var backImageTap = new TapGestureRecognizer();
            backImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backImage.GestureRecognizers.Add(backImageTap);
            backGrid.Children.Add(backImage);
            mainGrid.Children.Add(backGrid);

            lbTitle = new Label
            {
                Text = "Scanned Card",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#111111"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(lbTitle, 0);
            mainGrid.Children.Add(lbTitle);

            // Card preview
            var cardGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Grid.SetRow(cardGrid, 1);

            var cardImage = new Image { Aspect = Aspect.AspectFit };
            cardImage.SetBinding(Image.SourceProperty, "CardImage");
            cardGrid.Children.Add(cardImage);

            var cardInfoGrid = new Grid
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(80, 0, 80, 20),
                RowSpacing = 0
            };
            cardInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cardInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 5; i++)
                cardInfoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var cardNumberLabel = CreateCardLabel(22, new Thickness(5, 0, 0, 15));
            cardNumberLabel.VerticalOptions = LayoutOptions.End;
            cardNumberLabel.SetBinding(Label.TextProperty, "CardWithSpaces");
            AddToGrid(cardInfoGrid, cardNumberLabel, 1, 0);

            var validThruLabel = CreateCardLabel(9, new Thickness(5, 0, 0, 0));
            validThruLabel.Text = "VALID THRU";
            AddToGrid(cardInfoGrid, validThruLabel, 1, 1);

            var expDateLabel = CreateCardLabel(14, new Thickness(5, 0, 0, 0));
            expDateLabel.SetBinding(Label.TextProperty, "ExpDate");
            AddToGrid(cardInfoGrid, expDateLabel, 1, 2);

            var nameLabel = CreateCardLabel(14, new Thickness(5, 10, 0, 0));
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.TextTransform = TextTransform.Uppercase;
            AddToGrid(cardInfoGrid, nameLabel, 1, 3);

            var cardTypeImage = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            cardTypeImage.SetBinding(Image.SourceProperty, "CardType");
            Grid.SetRowSpan(cardTypeImage, 2);
            AddToGrid(cardInfoGrid, cardTypeImage, 1, 2);

            // Invisible sample number that reserves the width of a full card number
            var sizingLabel = CreateCardLabel(22, new Thickness(5, 0, 0, 15));
            sizingLabel.Text = "4200 0000 0000 0000";
            sizingLabel.TextColor = Color.Transparent;
            sizingLabel.VerticalOptions = LayoutOptions.End;
            AddToGrid(cardInfoGrid, sizingLabel, 1, 0);

            cardGrid.Children.Add(cardInfoGrid);
            mainGrid.Children.Add(cardGrid);

            // Form
            var formGrid = new Grid
            {
                Margin = new Thickness(20, 0, 20, 20),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            for (int i = 0; i < 5; i++)
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(formGrid, 2);

            var fieldsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0
            };
            for (int i = 0; i < 9; i++)
                fieldsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(fieldsGrid, 1);

            var transactionsButton = new AutoScaleButton
            {
                Text = "View transactions",
                TextColor = AccentColor,
                BackgroundColor = Color.FromHex("#E5F3FC"),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 20,
                Margin = new Thickness(0, 0, 0, 20),
                MinimumWidthRequest = 225,
                WidthRequest = 225,
                HeightRequest = 54,
                MinimumHeightRequest = 54,
                TextTransform = TextTransform.None,
                Visual = VisualMarker.Default,
                ImageSource = "transactions_icon.png",
                Padding = new Thickness(20, 0, 0, 0)
            };
            transactionsButton.SetBinding(Button.CommandProperty, "TransactionsCommand");
            transactionsButton.SetBinding(VisualElement.IsVisibleProperty, "HasTransactions");
            Grid.SetRow(transactionsButton, 0);
            fieldsGrid.Children.Add(transactionsButton);

            var cardNumberField = CreateFieldLayout(new Thickness(0, 0, 0, 0));
            cardNumberField.HorizontalOptions = LayoutOptions.FillAndExpand;
            cardNumberField.Children.Add(CreateFieldEntry("Card", "Card number", Color.Black));
            cardNumberField.Children.Add(CreateCopyIcon("Card"));
            Grid.SetRow(cardNumberField, 1);
            fieldsGrid.Children.Add(cardNumberField);

            var expiryTypeGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            expiryTypeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            expiryTypeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(expiryTypeGrid, 2);

            var expiryField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            expiryField.HorizontalOptions = LayoutOptions.FillAndExpand;
            expiryField.Children.Add(CreateFieldEntry("ExpDate", "Expiry date", Color.Black));
            expiryField.Children.Add(CreateCopyIcon("ExpDate"));
            AddToGrid(expiryTypeGrid, expiryField, 0, 0);

            var typeField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            var typeFieldTap = new TapGestureRecognizer();
            typeFieldTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickTypeCommand");
            typeField.GestureRecognizers.Add(typeFieldTap);
            var typeEntry = CreateFieldEntry("TypeDescription", "Card type", Color.Black);
            typeEntry.InputTransparent = true;
            typeEntry.IsReadOnly = true;
            typeField.Children.Add(typeEntry);
            var typeArrow = new Image
            {
                Source = "dropdown_arrow.png",
                Margin = new Thickness(10, 0, 10, 0)
            };
            var typeArrowTap = new TapGestureRecognizer();
            typeArrowTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickTypeCommand");
            typeArrowTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "PickTypeCommand");
            typeArrow.GestureRecognizers.Add(typeArrowTap);
            typeField.Children.Add(typeArrow);
            AddToGrid(expiryTypeGrid, typeField, 1, 0);

            fieldsGrid.Children.Add(expiryTypeGrid);

            var nameField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            nameField.HorizontalOptions = LayoutOptions.FillAndExpand;
            nameField.Children.Add(CreateFieldEntry("Name", "Cardholder name", Color.Black));
            nameField.Children.Add(CreateCopyIcon("Name"));
            Grid.SetRow(nameField, 3);
            fieldsGrid.Children.Add(nameField);

            var cvcPinGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            cvcPinGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cvcPinGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(cvcPinGrid, 4);

            var cvcField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            cvcField.HorizontalOptions = LayoutOptions.FillAndExpand;
            cvcField.Children.Add(CreateFieldEntry("CVC", "Card CVC/CVV", Color.Black));
            cvcField.Children.Add(CreateCopyIcon("CVC"));
            AddToGrid(cvcPinGrid, cvcField, 0, 0);

            var pinField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            pinField.Children.Add(CreateFieldEntry("Pin", "Card PIN", Color.Black));
            pinField.Children.Add(CreateCopyIcon("Pin"));
            AddToGrid(cvcPinGrid, pinField, 1, 0);

            fieldsGrid.Children.Add(cvcPinGrid);

            var emergencyField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            emergencyField.HorizontalOptions = LayoutOptions.FillAndExpand;
            emergencyField.Children.Add(CreateFieldEntry("Emergency", "Emergency contact", DarkTextColor));
            emergencyField.Children.Add(CreateCopyIcon("Emergency"));
            Grid.SetRow(emergencyField, 5);
            fieldsGrid.Children.Add(emergencyField);

            var descriptionField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            descriptionField.HorizontalOptions = LayoutOptions.FillAndExpand;
            descriptionField.Children.Add(CreateFieldEntry("UserDesc", "Card description", DarkTextColor));
            descriptionField.Children.Add(CreateCopyIcon("UserDesc"));
            Grid.SetRow(descriptionField, 6);
            fieldsGrid.Children.Add(descriptionField);

            var notesField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            notesField.HorizontalOptions = LayoutOptions.FillAndExpand;
            notesField.Children.Add(CreateFieldEntry("Notes", "Notes", Color.Black));
            notesField.Children.Add(CreateCopyIcon("Notes"));
            Grid.SetRow(notesField, 7);
            fieldsGrid.Children.Add(notesField);

            formGrid.Children.Add(fieldsGrid);

            var colorField = CreateFieldLayout(new Thickness(0, 10, 0, 0));
            colorField.HorizontalOptions = LayoutOptions.FillAndExpand;
            var colorFieldTap = new TapGestureRecognizer();
            colorFieldTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickColorCommand");
            colorField.GestureRecognizers.Add(colorFieldTap);
            var colorEntry = CreateFieldEntry("ColorDescription", "Card color", DarkTextColor);
            colorEntry.InputTransparent = true;
            colorEntry.IsReadOnly = true;
            colorField.Children.Add(colorEntry);
            colorField.Children.Add(new Image
            {
                Source = "dropdown_arrow.png",
                Margin = new Thickness(10, 0, 10, 0)
            });
            Grid.SetRow(colorField, 5);
            formGrid.Children.Add(colorField);

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            Grid.SetRow(buttonsLayout, 6);

            var saveButton = CreateActionButton("Save card", Color.White, AccentColor);
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            var enabledTrigger = new Trigger(typeof(AutoScaleButton))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = true
            };
            enabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            saveButton.Triggers.Add(enabledTrigger);
            var disabledTrigger = new Trigger(typeof(AutoScaleButton))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false
            };
            disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.WhiteSmoke });
            saveButton.Triggers.Add(disabledTrigger);
            buttonsLayout.Children.Add(saveButton);

            var discardButton = CreateActionButton("Discard", AccentColor, Color.FromHex("#250086DC"));
            discardButton.SetBinding(Button.CommandProperty, "CancelCommand");
            buttonsLayout.Children.Add(discardButton);

            formGrid.Children.Add(buttonsLayout);
            mainGrid.Children.Add(formGrid);

            var adView = new AdMobView { VerticalOptions = LayoutOptions.End };
            adView.SetValue(AdMobView.AdUnitIdProperty, "YOUR_ADMOB_AD_UNIT_ID");
            Grid.SetRow(adView, 3);
            mainGrid.Children.Add(adView);

            Content = new ScrollView { Content = mainGrid };
        }

        /// <summary>
        /// Column comes before row, so AddToGrid(g, v, 1, 2) places the view in column 1, row 2.
        /// </summary>
        static void AddToGrid(Grid grid, View view, int column, int row)
        {
            Grid.SetColumn(view, column);
            Grid.SetRow(view, row);
            grid.Children.Add(view);
        }

        static AutoScaleLabel CreateCardLabel(double fontSize, Thickness margin)
        {
            // Overlay text is white and start-aligned so it reads on top of the card image behind
            // it.
            return new AutoScaleLabel
            {
                TextColor = Color.White,
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                Margin = margin
            };
        }

        static StackLayout CreateFieldLayout(Thickness margin)
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = margin,
                BackgroundColor = FieldBackgroundColor
            };
        }

        static AutoScaleEntry CreateFieldEntry(string path, string placeholder, Color textColor)
        {
            var entry = new AutoScaleEntry
            {
                Placeholder = placeholder,
                PlaceholderColor = PlaceholderTextColor,
                FontSize = 17,
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = FieldBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 0, 0)
            };
            // Entry.Text binds two-way by default, so typing writes back to the property named by
            // path, such as "Card".
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        static Image CreateCopyIcon(string path)
        {
            var icon = new Image
            {
                Source = "icon_copy.png",
                Margin = new Thickness(10, 0, 10, 0),
                WidthRequest = 15
            };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "CopyCommand");
            // The parameter is bound to the same path as the field's entry, so CopyCommand
            // receives the field's current value rather than the path name.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, path);
            icon.GestureRecognizers.Add(tap);
            return icon;
        }

        static AutoScaleButton CreateActionButton(string text, Color textColor, Color backgroundColor)
        {
            // Save and Discard share this fixed 205×54 rounded style, and each caller adds its own
            // command binding.
            return new AutoScaleButton
            {
                Text = text,
                TextColor = textColor,
                BackgroundColor = backgroundColor,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 20,
                Margin = new Thickness(0, 0, 0, 0),
                MinimumWidthRequest = 205,
                WidthRequest = 205,
                HeightRequest = 54,
                MinimumHeightRequest = 54,
                TextTransform = TextTransform.None,
                Visual = VisualMarker.Default
            };
        }
    }
}
