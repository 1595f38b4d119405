/*
 * Screen anchor positions for a banner ad: edges, corners or center.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// AdPosition indicates the ad position for Banner ads.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    };
}
