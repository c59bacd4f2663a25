/*
 * Lists native ad types; CustomTemplate is the only one, with value zero.
 */
using UnityEngine;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate
    }
}
