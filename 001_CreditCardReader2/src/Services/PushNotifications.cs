/*
 * Wraps the OneSignal client. Initialize configures it with the fixed app id, turns off the
 * automatic iOS permission prompt and in-focus display, and shows each received notification's
 * body as an alert through Shell.Current. PushNotification posts a message under the same app id
 * to one player id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Xamarin.Forms;

namespace CreditCardReader2.Services
{
    public static class PushNotifications
    {
        private const string appId = "YOUR_ONESIGNAL_APP_ID";
        
        public static void Initialize()
        {
            OneSignal.Current.StartInit(appId)
                .Settings(new Dictionary<string, bool>()
                 {
                    { IOSSettings.kOSSettingsKeyAutoPrompt, false },
                    { IOSSettings.kOSSettingsKeyInAppLaunchURL, true }
                 })
                .InFocusDisplaying(OSInFocusDisplayOption.None)
                .HandleNotificationReceived(async (notification) =>
                {
                    try
                    {
                        // The alert is marshalled to the main thread; any failure, such as there
                        // being no current Shell, is swallowed so the receive callback never
                        // throws.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {                            
                            await Shell.Current.DisplayAlert("Credit Card Reader", notification.payload.body, "OK");
                        });
                    }
                    catch { }
                })
                .EndInit();
        }
        
        public static async Task PushNotification(string pushId, string text)
        {
            // The text is sent only under the "en" language key, and the recipient list holds a
            // single player id.
            var notificationContent = new Dictionary<string, object>
            {
                {"contents", new Dictionary<string, string>() {{"en", text}}},
                {"include_player_ids", new List<string>() {pushId}},
                {"app_id", appId}
            };
            await OneSignal.Current.PostNotificationAsync(notificationContent);
        }
    }
}
