using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Client-side communication with the mobile ads Google Mobile
    // Ads SDK.
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Takes the app id. The other members set ad audio volume, mute state and iOS background
        /// pausing.
        /// </summary>
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }
}
