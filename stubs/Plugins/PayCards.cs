// Stand-in for the Plugin.PayCards package: a camera that recognises the card held in front of
// it. The host or a test holds a card there; with none, the scan is cancelled.
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Plugin.PayCards
{
    public class CardInfo
    {
        public string CardNumber { get; set; }
        public string HolderName { get; set; }
        public string ExpirationDate { get; set; }
    }

    public interface IPayCards
    {
        Task<CardInfo> ScanAsync();
    }

    public static class CrossPayCards
    {
        class CameraStandIn : IPayCards
        {
            public Task<CardInfo> ScanAsync() => CardInFrontOfCamera != null ? Task.FromResult(CardInFrontOfCamera) : Task.FromCanceled<CardInfo>(new System.Threading.CancellationToken(true));
        }

        public static IPayCards Current { get; } = new CameraStandIn();

        /// <summary>
        /// For the host or a test: the card held in front of the camera, or none.
        /// </summary>
        public static CardInfo CardInFrontOfCamera { get; set; }
    }

    /// <summary>
    /// The Android part. The stand-in camera answers ScanAsync itself, so no activity result
    /// comes back to pass on.
    /// </summary>
    public static class PayCardsRecognizerService
    {
        public static void Initialize(Activity activity, int requestCode)
        {
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
