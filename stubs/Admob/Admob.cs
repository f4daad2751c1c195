// Stand-in for the admob Unity plugin (namespace admob): written for this project from the game's calls; logs each call; an interstitial is ready once loaded, until it is shown.
using UnityEngine;

namespace admob
{
    /// <summary>Gender for ad targeting.</summary>
    public enum AdmobGender { FEMAIL }

    /// <summary>Banner sizes.</summary>
    public enum AdSize { Banner }

    /// <summary>Banner positions.</summary>
    public enum AdPosition { TOP_CENTER }

    /// <summary>The ad client; every call is logged.</summary>
    public class Admob
    {
        static Admob instance;
        bool interstitialReady;

        /// <summary>The single instance.</summary>
        public static Admob Instance()
        {
            if (instance == null) instance = new Admob();
            return instance;
        }

        public void initAdmob(string bannerId, string interstitialId) { Debug.Log("admob.initAdmob(" + bannerId + ", " + interstitialId + ")"); }

        public void setGender(AdmobGender gender) { Debug.Log("admob.setGender(" + gender + ")"); }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName)
        {
            Debug.Log("admob.showBannerRelative(" + size + ", " + position + ", " + marginY + ", " + instanceName + ")");
        }

        /// <summary>The requested ad is ready at once.</summary>
        public void loadInterstitial()
        {
            Debug.Log("admob.loadInterstitial()");
            interstitialReady = true;
        }

        /// <summary>Whether a loaded ad waits to be shown.</summary>
        public bool isInterstitialReady()
        {
            Debug.Log("admob.isInterstitialReady() -> " + (interstitialReady ? "true" : "false"));
            return interstitialReady;
        }

        /// <summary>Shows the loaded ad and uses it up.</summary>
        public void showInterstitial()
        {
            Debug.Log("admob.showInterstitial()");
            interstitialReady = false;
        }
    }
}
