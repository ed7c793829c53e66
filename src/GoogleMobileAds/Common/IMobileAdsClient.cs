using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Initialize takes the app id; the volume and mute calls cover the whole app.
    /// </summary>
    public interface IMobileAdsClient
    {
        // Initializes the Mobile Ads SDK with the given app id.
        void Initialize(string appId);

        // Set the app's volume level.
        void SetApplicationVolume(float volume);

        // Set whether the app should be muted.
        void SetApplicationMuted(bool muted);
    }
}
