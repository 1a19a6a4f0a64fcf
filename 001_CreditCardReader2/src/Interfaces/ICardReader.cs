using System;

namespace CreditCardReader2.Interfaces
{
    /// <summary>
    /// The phone's side of scanning and of the pages' platform calls. The tag is the platform's
    /// own NFC tag, so it is passed as an object.
    /// </summary>
    public interface ICardReader
    {
        void SetColor();
        void Copy(string text);
        void Vibrate();
        bool IsNfcEnabled();
        void BeginScan(WeakReference<ICreditCardCallback> callback);
        void EndScan();
        void OnTagDiscovered(object tag);
    }
}
