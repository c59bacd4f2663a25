/*
 * Contract with a single call that initializes the ads SDK with an app id.
 */
using GoogleMobileAds.Api;
using UnityEngine;


namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}
