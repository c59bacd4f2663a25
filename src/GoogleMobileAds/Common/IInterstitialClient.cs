/*
 * Contract for a full-screen interstitial client, with methods to create it for an ad unit id,
 * load a request, check whether it is loaded, show it and destroy it; changes in its lifecycle
 * arrive as the five events.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;


namespace GoogleMobileAds.Common
{
    public interface IInterstitialClient
    {
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateInterstitialAd(string adUnitId);

        void LoadAd(AdRequest request);

        bool IsLoaded();

        void ShowInterstitial();

        void DestroyInterstitial();
    }


}
