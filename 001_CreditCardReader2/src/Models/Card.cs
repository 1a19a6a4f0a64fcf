/*
 * Describes one stored card and turns it into the text and images the views display. It is saved
 * as a pipe-separated line: the string constructor reads that line and ToString writes it, with
 * Number in the first slot and nine more fields after it. Id is not written separately, so a card
 * that is read back gets its Number as its Id. The data store relies on this when it matches an
 * edited card through Id.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Models
{
    public class Card
    {
        public string Id { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// Shows only the last four characters, with a star in front. For example,
        /// "4111111111111111" becomes "*1111" and "123" becomes "*123". An empty Number gives an
        /// empty string.
        /// </summary>
        public string MaskedNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(Number))
                {
                    var last4 = Number.Length > 4 ? Number.Substring(Number.Length - 4, 4) : Number;
                    return $"*{last4}";
                }
                return string.Empty;
            }
        }

        public string CardDesc => UserDesc + " " + MaskedNumber;
        public string ExpDesc => "Expires on: " + ExpDate;

        /// <summary>
        /// Picks a logo by a case-insensitive substring search in Desc, and the first match wins. A
        /// Desc that contains both "visa" and "mastercard" gets the Visa logo. An empty Desc, or
        /// one with no match, gets the generic card image.
        /// </summary>
        public FileImageSource CardLogo
        {
            get
            {
                if (string.IsNullOrEmpty(Desc))
                    return new FileImageSource { File = "card_other.png" };
                if (Desc.ToLowerInvariant().Contains("visa"))
                    return new FileImageSource { File = "logo_visa_white.png" };
                if (Desc.ToLowerInvariant().Contains("mastercard"))
                    return new FileImageSource { File = "logo_mastercard.png" };
                if (Desc.ToLowerInvariant().Contains("maestro"))
                    return new FileImageSource { File = "logo_maestro.png" };
                if (Desc.ToLowerInvariant().Contains("american express"))
                    return new FileImageSource { File = "logo_amex.png" };

                if (Desc.ToLowerInvariant().Contains("amex") || Desc.ToLowerInvariant().Contains("american"))
                    return new FileImageSource { File = "logo_amex.png" };
                if (Desc.ToLowerInvariant().Contains("discover"))
                    return new FileImageSource { File = "logo_discover.png" };

                return new FileImageSource { File = "card_other.png" };
            }
        }

        /// <summary>
        /// Color must match one of these strings exactly, including case and spelling. Any other
        /// value, an empty one included, falls back to the blue card image.
        /// </summary>
        public FileImageSource CardColor
        {
            get
            {
                switch (Color)
                {
                    case "Gray": return new FileImageSource { File = "card_grey.png" };
                    case "Black": return new FileImageSource { File = "card_black.png" };
                    case "Yellow": return new FileImageSource { File = "card_yellow.png" };
                    case "Peach": return new FileImageSource { File = "card_peach.png" };
                    case "Red": return new FileImageSource { File = "card_red.png" };
                    case "Pink": return new FileImageSource { File = "card_pink.png" };
                    case "Green": return new FileImageSource { File = "card_green.png" };
                    case "Turquiose": return new FileImageSource { File = "card_turq.png" };
                    default: return new FileImageSource { File = "card_blue.png" };
                }
            }
        }

        public string ExpDate { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public string UserDesc { get; set; }
        public string Emergency { get; set; }
        public string Color { get; set; }
        public string CVC { get; set; }
        public string Pin { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Every string starts out empty, so partly parsed cards and the derived display properties
        /// never hold null.
        /// </summary>
        public Card()
        {
            Id = string.Empty;
            Number = string.Empty;
            ExpDate = string.Empty;
            Name = string.Empty;
            Desc = string.Empty;
            Emergency = string.Empty;
            Color = string.Empty;
            UserDesc = string.Empty;
            CVC = string.Empty;
            Pin = string.Empty;
            Notes = string.Empty;
        }

        /// <summary>
        /// Runs the default constructor first, so any field the input line is too short to reach
        /// stays empty. The out-of-range error that such a line causes is swallowed. parts[0] fills
        /// both Id and Number, and the edit logic in the data store compares against the old number
        /// kept in Id.
        /// </summary>
        public Card(string cardData) : this()
        {
            try
            {
                var parts = cardData.Split('|');
                Id = parts[0];
                Number = parts[0];
                ExpDate = parts[1];
                Name = parts[2];
                Desc = parts[3];
                Emergency = parts[4];
                Color = parts[5];
                UserDesc = parts[6];
                CVC = parts[7];
                Pin = parts[8];
                Notes = parts[9];
            }
            catch { }
        }


        public override string ToString()
        {
            return Number + "|" +
                ExpDate + "|" +
                Name + "|" +
                Desc + "|" +
                Emergency + "|" +
                Color + "|" +
                UserDesc + "|" +
                CVC + "|" +
                Pin + "|" +
                Notes;
        }
    }


}
