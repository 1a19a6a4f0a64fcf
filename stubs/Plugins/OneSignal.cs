// Stand-in for the Com.OneSignal package: a push service on this machine. EndInit registers this
// device under a new player id, and PostNotificationAsync delivers a notification to the
// received-handler of each device of the same app whose player id it names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public static class IOSSettings
    {
        public const string kOSSettingsKeyAutoPrompt = "kOSSettingsKeyAutoPrompt";
        public const string kOSSettingsKeyInAppLaunchURL = "kOSSettingsKeyInAppLaunchURL";
    }

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class OSNotificationPayload
    {
        public string body;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public class Builder
        {
            readonly string appId;
            NotificationReceived notificationReceived;

            internal Builder(string appId)
            {
                this.appId = appId;
            }

            /// <summary>
            /// This stub ignores the settings here and the option in InFocusDisplaying, which the
            /// real builder applies.
            /// </summary>
            public Builder Settings(Dictionary<string, bool> settings) => this;

            public Builder InFocusDisplaying(OSInFocusDisplayOption display) => this;

            public Builder HandleNotificationReceived(NotificationReceived handler)
            {
                notificationReceived = handler;
                return this;
            }

            public void EndInit()
            {
                Current.playerId = Guid.NewGuid().ToString();
                devices[Current.playerId] = (appId, notificationReceived);
            }
        }

        static readonly Dictionary<string, (string AppId, NotificationReceived Handler)> devices = new Dictionary<string, (string, NotificationReceived)>();

        string playerId;

        public static OneSignal Current { get; } = new OneSignal();

        public Builder StartInit(string appId) => new Builder(appId);

        /// <summary>
        /// The callback runs at once with the player id also passed as push token, while the real
        /// package passes the token the push platform issued.
        /// </summary>
        public void IdsAvailable(IdsAvailableCallback callback) => callback(playerId, playerId);

        /// <summary>
        /// Delivers the English text to the players named in "include_player_ids" that are
        /// registered under "app_id".
        /// </summary>
        public Task<Dictionary<string, object>> PostNotificationAsync(Dictionary<string, object> data)
        {
            var appId = (string)data["app_id"];
            var body = ((IDictionary<string, string>)data["contents"])["en"];
            var recipients = ((IEnumerable<string>)data["include_player_ids"]).Where(id => devices.TryGetValue(id, out var device) && device.AppId == appId).ToList();
            foreach (var id in recipients)
                devices[id].Handler?.Invoke(new OSNotification { payload = new OSNotificationPayload { body = body } });
            return Task.FromResult(new Dictionary<string, object> { { "recipients", recipients.Count } });
        }
    }
}
