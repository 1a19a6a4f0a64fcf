// Stand-in for the Plugin.Fingerprint package: a biometric sensor with no fingerprint enrolled,
// so AuthenticateAsync answers NotAvailable, until a test or the host enrolls one. Then the
// prompt waits for a finger, which Touch puts on the sensor: the enrolled one or another.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        class SensorStandIn : IFingerprint
        {
            /// <summary>
            /// The prompt shows over the activity in front, so there must be one.
            /// </summary>
            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                if (activityResolver?.Invoke() == null)
                    throw new InvalidOperationException("The current activity can not be resolved. Call SetCurrentActivityResolver in your Android project.");
                if (!Enrolled)
                    return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable });
                prompt = new TaskCompletionSource<FingerprintAuthenticationResult>();
                return prompt.Task;
            }
        }

        static TaskCompletionSource<FingerprintAuthenticationResult> prompt;
        static Func<Activity> activityResolver;

        public static IFingerprint Current { get; } = new SensorStandIn();

        /// <summary>
        /// For the host or a test: whether a fingerprint is enrolled on the phone.
        /// </summary>
        public static bool Enrolled { get; set; }

        /// <summary>
        /// For the host or a test: a finger on the sensor answers the open prompt, if any.
        /// </summary>
        public static void Touch(bool enrolledFinger)
        {
            var answered = prompt;
            prompt = null;
            answered?.SetResult(new FingerprintAuthenticationResult { Status = enrolledFinger ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed });
        }

        public static void SetCurrentActivityResolver(Func<Activity> resolver)
        {
            activityResolver = resolver;
        }
    }
}
