// A stand-in contactless EMV payment card, for the host program or a test to hold to the phone.
// It answers a reader's APDUs as a card answers a terminal before a payment, its data encoded as
// EMV BER-TLV. It holds no keys and makes no cryptogram: only what a reader can read is there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Nfc;

namespace AndroidStandIn
{
    public class ContactlessCard
    {
        public class LogEntry
        {
            public LogEntry(long amount, int currency, DateTime time)
            {
                Amount = amount;
                Currency = currency;
                Time = time;
            }

            /// <summary>
            /// In minor units: 1250 in euros is 12.50 EUR.
            /// </summary>
            public long Amount { get; }

            /// <summary>
            /// The numeric ISO 4217 code: 978 is EUR.
            /// </summary>
            public int Currency { get; }

            public DateTime Time { get; }
        }

        const byte LogSfi = 11;
        static readonly byte[] Ppse = Encoding.ASCII.GetBytes("2PAY.SYS.DDF01");
        // The terminal data it asks for (transaction qualifiers, amount, unpredictable number,
        // currency), and the length of their values together.
        static readonly byte[] Pdol = Bcd("9F66049F02069F37045F2A02");
        const int PdolLength = 4 + 6 + 4 + 2;
        // Two records, SFI 1 record 1 and SFI 2 record 1: see Record.
        static readonly byte[] Afl = Bcd("0801010010010100");
        static readonly byte[] LogFormat = Bcd("9F02065F2A029A039F2103");

        bool selected;

        public ContactlessCard(string number, string expiry, string name, string label)
        {
            Number = number;
            Expiry = expiry;
            Name = name;
            Label = label;
        }

        /// <summary>
        /// The PAN's digits.
        /// </summary>
        public string Number { get; }

        /// <summary>
        /// "MM/yy", as printed on the card.
        /// </summary>
        public string Expiry { get; }

        public string Name { get; }

        /// <summary>
        /// The application label, e.g. "VISA DEBIT".
        /// </summary>
        public string Label { get; }

        public string Iban { get; set; }

        /// <summary>
        /// The card's own log of its last transactions; a card with none keeps no log.
        /// </summary>
        public List<LogEntry> Log { get; } = new List<LogEntry>();

        // The scheme's application, as the PAN's first digit tells: Visa, American Express, else Mastercard.
        byte[] Aid => Bcd(Number[0] == '4' ? "A0000000031010" : Number[0] == '3' ? "A00000002501" : "A0000000041010");

        /// <summary>
        /// Holds the card to the phone: the intent Android delivers for the tap.
        /// </summary>
        public Intent Tap()
        {
            // Each tap powers the card up afresh, with no application selected.
            selected = false;
            return new Intent(NfcAdapter.ActionTechDiscovered).PutExtra(NfcAdapter.ExtraTag, new Tag(this));
        }

        /// <summary>
        /// Answers an APDU (CLA INS P1 P2 [Lc data] Le) with its data and 90 00, or with 6A82 (not
        /// found) for what it does not hold.
        /// </summary>
        internal byte[] Transceive(byte[] apdu)
        {
            var data = apdu.Length > 5 ? apdu.Skip(5).Take(apdu[4]).ToArray() : Array.Empty<byte>();
            var answer = Answer(apdu[0], apdu[1], apdu[2], apdu[3], data);
            return answer == null ? new byte[] { 0x6A, 0x82 } : answer.Concat(new byte[] { 0x90, 0x00 }).ToArray();
        }

        byte[] Answer(byte cla, byte ins, byte p1, byte p2, byte[] data)
        {
            switch ((cla, ins))
            {
                case (0x00, 0xA4) when data.SequenceEqual(Ppse):
                    return Tlv(0x6F, Tlv(0x84, Ppse), Tlv(0xA5, Tlv(0xBF0C, Tlv(0x61, Tlv(0x4F, Aid), Tlv(0x50, Ascii(Label))))));
                case (0x00, 0xA4) when data.SequenceEqual(Aid):
                    selected = true;
                    var logEntry = Log.Count > 0 ? Tlv(0xBF0C, Tlv(0x9F4D, new[] { LogSfi, (byte)Log.Count })) : null;
                    return Tlv(0x6F, Tlv(0x84, Aid), Tlv(0xA5, Tlv(0x50, Ascii(Label)), Tlv(0x9F38, Pdol), logEntry));
                // GET PROCESSING OPTIONS, with the PDOL's data in an 83 template.
                case (0x80, 0xA8) when selected && data.Length == 2 + PdolLength && data[0] == 0x83 && data[1] == PdolLength:
                    // AIP: no offline authentication, as it holds no keys.
                    return Tlv(0x77, Tlv(0x82, new byte[] { 0x00, 0x00 }), Tlv(0x94, Afl));
                case (0x00, 0xB2) when selected && (p2 & 0x07) == 0x04:
                    return Record(p2 >> 3, p1);
                case (0x80, 0xCA) when selected && p1 == 0x9F && p2 == 0x4F && Log.Count > 0:
                    return Tlv(0x9F4F, LogFormat);
                default:
                    return null;
            }
        }

        byte[] Record(int sfi, int record)
        {
            // Cards keep the last day of the month the card expires in.
            var expiry = DateTime.ParseExact(Expiry, "MM/yy", CultureInfo.InvariantCulture).AddMonths(1).AddDays(-1);
            switch ((sfi, record))
            {
                case (1, 1):
                    // Track 2: PAN, separator, YYMM, service code 201 (chip, no restrictions), discretionary data.
                    var track2 = Bcd($"{Number}D{expiry.ToString("yyMM", CultureInfo.InvariantCulture)}2010000000000");
                    return Tlv(0x70, Tlv(0x57, track2), Tlv(0x5F20, Ascii(Name)));
                case (2, 1):
                    var iban = Iban == null ? null : Tlv(0x5F53, Ascii(Iban));
                    return Tlv(0x70, Tlv(0x5A, Bcd(Number)), Tlv(0x5F24, Bcd(expiry.ToString("yyMMdd", CultureInfo.InvariantCulture))), iban);
                case (LogSfi, var n) when n >= 1 && n <= Log.Count:
                    // The values the log format names, one after the other, without tags.
                    var entry = Log[n - 1];
                    return Bcd($"{entry.Amount:D12}{entry.Currency:D4}{entry.Time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture)}");
                default:
                    return null;
            }
        }

        /// <summary>
        /// A BER-TLV of the tag (one or two bytes) over the values that are there.
        /// </summary>
        static byte[] Tlv(int tag, params byte[][] values)
        {
            var value = values.Where(v => v != null).SelectMany(v => v).ToArray();
            var tagBytes = tag > 0xFF ? new[] { (byte)(tag >> 8), (byte)tag } : new[] { (byte)tag };
            var length = value.Length < 0x80 ? new[] { (byte)value.Length } : new byte[] { 0x81, (byte)value.Length };
            return tagBytes.Concat(length).Concat(value).ToArray();
        }

        /// <summary>
        /// Packs hex digits two to a byte; an odd count is padded with F, as EMV pads numbers.
        /// </summary>
        static byte[] Bcd(string digits)
        {
            var padded = digits.Length % 2 == 0 ? digits : digits + "F";
            return Enumerable.Range(0, padded.Length / 2).Select(i => Convert.ToByte(padded.Substring(i * 2, 2), 16)).ToArray();
        }

        static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);
    }
}
