/*
 * Contract for a native express ad view client: the view is created at a preset AdPosition or at
 * x,y coordinates, then loaded, shown, hidden or destroyed, with the same five lifecycle events as
 * the interstitial client.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;


namespace GoogleMobileAds.Common
{
    public interface INativeExpressAdClient
    {
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateNativeExpressAdView(string adUnitId, AdSize adSize,
                AdPosition position);

        /// <summary>
        /// This overload places the view at explicit x and y rather than at a preset AdPosition.
        /// </summary>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x,
                int y);

        void LoadAd(AdRequest request);

        void ShowNativeExpressAdView();

        void HideNativeExpressAdView();

        void DestroyNativeExpressAdView();
    }
}
