using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Abstract interface defining all communication between the Google Mobile
    // Ads Unity plugin and the underlying native SDK.
    public interface IAdLoaderClient 
    {
        /// <summary>
        /// LoadAd returns nothing; the outcome arrives through these events.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }
}
