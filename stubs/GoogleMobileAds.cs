/*
 * Stand-in for the Google Mobile Ads SDK: no ad network is here, so loads and shows are printed,
 * and a shown interstitial is closed at once, as a user closing it would.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;

        /// <summary>The position's type lives in the game's own copy of the SDK's Api folder.</summary>
        public BannerView(string adUnitId, AdSize adSize, Enum position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("ad: banner loaded (" + adUnitId + ")");
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Console.WriteLine("ad: interstitial loaded (" + adUnitId + ")");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("ad: interstitial shown (" + adUnitId + ")");
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
