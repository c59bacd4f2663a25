/*
 * Drives a native ad object through Unity's Java bridge and reacts to string callbacks. Start
 * creates one shared helper on Android or iPhone and may show an interstitial at once. ShowAd
 * shows the popup-window interstitial. Msg reads prefixed messages and closes the banner when it
 * is clicked.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Ad:MonoBehaviour
{
    private class GDTADHelper
    {
        private AndroidJavaObject GDTObj;
        /// <summary>
        /// Fetches the running activity from UnityPlayer and hands it, with the ids, to the native
        /// object's Init. If any step throws, the message is logged and GDTObj may stay null.
        /// </summary>
        public GDTADHelper()
        {
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                print("act is null?"+(jo==null));
                GDTObj = new AndroidJavaObject("com.eldelio.douyudanmu.GDT");
                GDTObj.Call("Init", jo, "YOUR_GDT_APP_ID", string.Empty, "YOUR_GDT_PLACEMENT_ID");

            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Each Call is wrapped like the constructor, so a bridge failure, including a null GDTObj
        /// after a failed Init, is logged rather than thrown.
        /// </summary>
        public void ShowBanner()
        {
            try
            {
                GDTObj.Call("ShowBannerAd");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        public void CloseBanner()
        {
            try
            {
                GDTObj.Call("CloseBannerAd");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        public void ShowInterstitial()
        {
            try
            {
                GDTObj.Call("ShowInterstitialAd");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        public void ShowAsPopWindowInterstitial()
        {
            try
            {
                GDTObj.Call("ShowAsPopupWindowInterstitial");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    
    /// <summary>
    /// Static, so every Ad component shares one helper, and Start builds it only when none exists
    /// yet.
    /// </summary>
    static GDTADHelper GDTAD;
    [Serializable]
    public class OnCloseAdEvent : UnityEvent { };
    public bool ShowInterstitialOnStart;
    public OnCloseAdEvent OnCloseAd;

    public bool FirstUseGDT=true;

    /// <summary>
    /// Admob SDK
    /// </summary>
    public static InterstitialAd Interstitial;

    void Start()
    {
        // Gives this object a fixed name, so a message sent to the object named "AD" reaches Msg.
        gameObject.name = "AD";
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GDTAD==null)
                GDTAD = new GDTADHelper();
            if(ShowInterstitialOnStart)
            GDTAD.ShowInterstitial();       
        }
    }

    public void ShowAd()
    {
        
        GDTAD.ShowAsPopWindowInterstitial();
    }
    public void Msg(string msg)
    {
        print(msg);
       const string bannerPrefix= "GDT_Banner_";
        const string interstitialPrefix = "GDT_Interstitial_";
        // For "GDT_Banner_onADClicked" the prefix is cut to leave "onADClicked", which closes the
        // banner; an interstitial click is only logged.
        if (msg.StartsWith(bannerPrefix))
        {
            msg = msg.Substring(bannerPrefix.Length);
            if(msg.StartsWith("onADClicked"))
            {
                print("Click Banner");
                GDTAD.CloseBanner();
            }
        }
        else if(msg.StartsWith(interstitialPrefix))
        {
            msg = msg.Substring(interstitialPrefix.Length);
            if (msg.StartsWith("onADClicked"))
            {
                print("Click Interstitial");
            }
        }   
    }
}
