/*
 * Contract for a client that loads an AdRequest and reports, through events, either a failure or a
 * loaded custom template ad.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;


namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }


}
