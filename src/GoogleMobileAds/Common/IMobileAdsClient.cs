/*
 * Platform contract for app-wide ad setup: an app id, ad audio, and pausing on background.
 */
namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
