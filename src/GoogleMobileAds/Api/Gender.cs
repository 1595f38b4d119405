/*
 * Gender values an ad request can carry for targeting.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender used for App Targeting.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
