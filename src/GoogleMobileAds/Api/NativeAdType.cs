namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type of ad shown in a native ad. This value is used for internal mediation
    /// optimizations and editorial control by Google.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The native ad is a custom template ad.
        /// </summary>
        CustomTemplate
    };
}
