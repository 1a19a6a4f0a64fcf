// Stand-in for the Android.Nfc and Android.Nfc.Tech types of Xamarin.Android that the app head
// uses. A tag is a stand-in card held to the phone (AndroidStandIn.ContactlessCard); what is sent
// to it through IsoDep reaches that card.
using System;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Android.Nfc
{
    public class NfcAdapter : Java.Lang.Object
    {
        public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        NfcAdapter()
        {
        }

        /// <summary>
        /// The stand-in phone has an NFC chip; whether it is on is a setting (Phone.NfcEnabled).
        /// </summary>
        public static NfcAdapter GetDefaultAdapter(Context context) => new NfcAdapter();

        public bool IsEnabled => Phone.NfcEnabled;
    }

    public sealed class Tag : Java.Lang.Object, IParcelable
    {
        internal Tag(ContactlessCard card)
        {
            Card = card;
        }

        internal ContactlessCard Card { get; }
    }
}

namespace Android.Nfc.Tech
{
    public sealed class IsoDep : Java.Lang.Object
    {
        readonly Tag tag;

        IsoDep(Tag tag)
        {
            this.tag = tag;
        }

        public bool IsConnected { get; private set; }
        public int Timeout { get; set; }

        /// <summary>
        /// Every stand-in card speaks ISO-DEP, so there is always one.
        /// </summary>
        public static IsoDep Get(Tag tag) => new IsoDep(tag);

        public void Connect() => IsConnected = true;

        public void Close() => IsConnected = false;

        /// <summary>
        /// Sends the APDU to the card and returns its answer, status word last. Android throws
        /// IllegalStateException before a connect, and IOException once the card is gone.
        /// </summary>
        public byte[] Transceive(byte[] data)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Call connect() first!");
            return tag.Card.Transceive(data);
        }
    }
}
