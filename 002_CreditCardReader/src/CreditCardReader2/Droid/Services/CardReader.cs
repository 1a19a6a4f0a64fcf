using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using CreditCardReader2.Interfaces;
using Plugin.CurrentActivity;

namespace CreditCardReader2.Droid.Services
{
    /// <summary>
    /// Reads a contactless payment card with the EMV commands a terminal sends before a payment,
    /// stopping short of paying: number, expiry, holder, IBAN, label and the card's own log.
    /// </summary>
    public class CardReader : ICardReader
    {
        static readonly byte[] Ppse = Encoding.ASCII.GetBytes("2PAY.SYS.DDF01");

        static readonly Dictionary<int, string> Currencies = new Dictionary<int, string>
        {
            { 978, "EUR" }, { 840, "USD" }, { 826, "GBP" }, { 756, "CHF" }, { 392, "JPY" }, { 124, "CAD" },
            { 36, "AUD" }, { 985, "PLN" }, { 203, "CZK" }, { 752, "SEK" }, { 578, "NOK" }, { 208, "DKK" }
        };

        WeakReference<ICreditCardCallback> callback;

        public void SetColor()
        {
            CrossCurrentActivity.Current.Activity?.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#F5F7F8"));
        }

        public void Copy(string text)
        {
            var clipboard = (ClipboardManager)Application.Context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("Card", text);
        }

        public void Vibrate()
        {
            var vibrator = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);
            vibrator.Vibrate(VibrationEffect.CreateOneShot(100, VibrationEffect.DefaultAmplitude));
        }

        public bool IsNfcEnabled()
        {
            // Phones without NFC have no adapter.
            return NfcAdapter.GetDefaultAdapter(Application.Context)?.IsEnabled == true;
        }

        public void BeginScan(WeakReference<ICreditCardCallback> callback)
        {
            this.callback = callback;
        }

        public void EndScan()
        {
            callback = null;
        }

        public void OnTagDiscovered(object tag)
        {
            // Tags that do not speak ISO-DEP (transit cards, stickers) hold no payment card.
            var isoDep = tag is Tag nfcTag ? IsoDep.Get(nfcTag) : null;
            if (isoDep == null)
                return;

            string number = null, name = null, expiry = null, iban = null, label = null;
            List<TransactionLogRecord> records = null;
            try
            {
                isoDep.Connect();
                // Some cards take longer than Android's default to answer GET PROCESSING OPTIONS.
                isoDep.Timeout = 5000;

                var aid = Find(Send(isoDep, Select(Ppse)), 0x4F) ?? throw new IOException("The card names no application.");
                var fci = Send(isoDep, Select(aid));
                // The card gets zeros for the terminal data its PDOL asks for: a read is no payment.
                var pdolLength = Dol(Find(fci, 0x9F38)).Sum(entry => entry.Length);
                var gpo = Send(isoDep, Command(0x80, 0xA8, 0x00, 0x00, new byte[] { 0x83, (byte)pdolLength }.Concat(new byte[pdolLength]).ToArray()));

                // Some cards answer part of their data in the GPO answer already.
                var answers = new List<byte[]> { fci, gpo };
                var afl = Find(gpo, 0x94);
                for (var i = 0; i < afl?.Length; i += 4)
                {
                    for (int record = afl[i + 1]; record <= afl[i + 2]; record++)
                        answers.Add(Send(isoDep, ReadRecord(afl[i] >> 3, record)));
                }
                byte[] Value(int valueTag) => answers.Select(answer => Find(answer, valueTag)).FirstOrDefault(value => value != null);

                // Track 2 is PAN 'D' YYMM..., for cards that keep no separate PAN or expiry date.
                var track2 = Hex(Value(0x57))?.Split('D');
                number = Hex(Value(0x5A))?.TrimEnd('F') ?? track2?[0];
                var yymm = Hex(Value(0x5F24)) ?? track2?[1];
                expiry = yymm == null ? null : yymm.Substring(2, 2) + "/" + yymm.Substring(0, 2);
                name = Text(Value(0x5F20))?.Trim();
                iban = Text(Value(0x5F53));
                label = Text(Value(0x50));

                // Cards that keep a log name its file (SFI) and record count in 9F4D.
                var logEntry = Find(fci, 0x9F4D);
                if (logEntry != null)
                {
                    var format = Dol(Find(Send(isoDep, Command(0x80, 0xCA, 0x9F, 0x4F, null)), 0x9F4F));
                    records = new List<TransactionLogRecord>();
                    for (var record = 1; record <= logEntry[1]; record++)
                        records.Add(LogRecord(Send(isoDep, ReadRecord(logEntry[0], record)), format));
                }
            }
            catch (Exception)
            {
                // The card was taken away or answered otherwise: what was read so far is handed on.
            }
            finally
            {
                isoDep.Close();
            }

            if (number == null && iban == null)
                return;
            if (callback != null && callback.TryGetTarget(out var receiver))
                receiver.OnAccountRecieved(number, name, expiry, iban, label, records);
        }

        static TransactionLogRecord LogRecord(byte[] data, List<(int Tag, int Length)> format)
        {
            var record = new TransactionLogRecord();
            var time = TimeSpan.Zero;
            var start = 0;
            foreach (var (tag, length) in format)
            {
                var value = Hex(Slice(data, start, length));
                start += length;
                switch (tag)
                {
                    case 0x9F02:
                        record.Amount = long.Parse(value) / 100f;
                        break;
                    case 0x5F2A:
                        var code = int.Parse(value);
                        record.Currency = Currencies.TryGetValue(code, out var currency) ? currency : code.ToString("000");
                        break;
                    case 0x9A:
                        record.Date = DateTime.ParseExact(value, "yyMMdd", CultureInfo.InvariantCulture);
                        break;
                    case 0x9F21:
                        time = TimeSpan.ParseExact(value, "hhmmss", CultureInfo.InvariantCulture);
                        break;
                }
            }
            record.Time = record.Date + time;
            return record;
        }

        static byte[] Select(byte[] name) => Command(0x00, 0xA4, 0x04, 0x00, name);

        static byte[] ReadRecord(int sfi, int record) => Command(0x00, 0xB2, (byte)record, (byte)(sfi << 3 | 0x04), null);

        static byte[] Command(byte cla, byte ins, byte p1, byte p2, byte[] data)
        {
            var command = new List<byte> { cla, ins, p1, p2 };
            if (data != null)
            {
                command.Add((byte)data.Length);
                command.AddRange(data);
            }
            // Le 00: whatever the card has.
            command.Add(0x00);
            return command.ToArray();
        }

        /// <summary>
        /// The answer's data. Any status but 90 00 means the card does not hold it, which ends the read.
        /// </summary>
        static byte[] Send(IsoDep isoDep, byte[] command)
        {
            var answer = isoDep.Transceive(command);
            if (answer.Length < 2 || answer[answer.Length - 2] != 0x90 || answer[answer.Length - 1] != 0x00)
                throw new IOException("The card answered " + Hex(answer) + ".");
            return Slice(answer, 0, answer.Length - 2);
        }

        /// <summary>
        /// The value of the first BER-TLV with the tag, looking into constructed ones too; null when
        /// there is none.
        /// </summary>
        static byte[] Find(byte[] data, int tag)
        {
            for (var i = 0; i < data?.Length;)
            {
                var constructed = (data[i] & 0x20) != 0;
                var found = ReadTag(data, ref i);
                var length = ReadLength(data, ref i);
                var value = Slice(data, i, length);
                i += length;
                if (found == tag)
                    return value;
                var inner = constructed ? Find(value, tag) : null;
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>
        /// A data object list: tags with the lengths of the values asked for, no values.
        /// </summary>
        static List<(int Tag, int Length)> Dol(byte[] dol)
        {
            var entries = new List<(int Tag, int Length)>();
            for (var i = 0; i < dol?.Length;)
                entries.Add((ReadTag(dol, ref i), dol[i++]));
            return entries;
        }

        static int ReadTag(byte[] data, ref int i)
        {
            int tag = data[i++];
            // Low five bits all set: the tag goes on while the next byte's high bit is set.
            if ((tag & 0x1F) == 0x1F)
            {
                do
                    tag = tag << 8 | data[i];
                while ((data[i++] & 0x80) != 0);
            }
            return tag;
        }

        static int ReadLength(byte[] data, ref int i)
        {
            int length = data[i++];
            if (length < 0x80)
                return length;
            // Long form: the low bits count the length bytes that follow.
            var count = length & 0x7F;
            length = 0;
            while (count-- > 0)
                length = length << 8 | data[i++];
            return length;
        }

        static byte[] Slice(byte[] data, int start, int length)
        {
            var slice = new byte[length];
            Array.Copy(data, start, slice, 0, length);
            return slice;
        }

        // BCD digits read as hex, so track 2's separator shows as 'D' and padding as 'F'.
        static string Hex(byte[] bytes) => bytes == null ? null : BitConverter.ToString(bytes).Replace("-", "");

        static string Text(byte[] bytes) => bytes == null ? null : Encoding.ASCII.GetString(bytes);
    }
}
