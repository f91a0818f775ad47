// Stand-in for Facebook Audience Network's Unity SDK (an outside SDK, not in this repo):
// InterstitialAd. LoadAd fills (raises InterstitialAdDidLoad) unless a test sets
// InterstitialAd.fill = false (then InterstitialAdDidFailWithError); Show opens and closes the ad
// at once, raising InterstitialAdWillLogImpression then InterstitialAdDidClose.
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    public class InterstitialAd
    {
        /// <summary>Test switch: when false, loads do not fill.</summary>
        public static bool fill = true;

        string m_placementId;
        bool m_loaded;

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression { get; set; }
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }

        public InterstitialAd(string placementId)
        {
            m_placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            m_loaded = fill;
            if (m_loaded)
            {
                if (InterstitialAdDidLoad != null)
                    InterstitialAdDidLoad();
            }
            else
            {
                System.Console.Out.WriteLine("[Ad] Audience Network interstitial not filled");
                if (InterstitialAdDidFailWithError != null)
                    InterstitialAdDidFailWithError("No fill");
            }
        }

        public bool Show()
        {
            if (!m_loaded)
                return false;
            m_loaded = false;
            System.Console.Out.WriteLine("[Ad] Audience Network interstitial shown (" + m_placementId + ")");
            if (InterstitialAdWillLogImpression != null)
                InterstitialAdWillLogImpression();
            if (InterstitialAdDidClose != null)
                InterstitialAdDidClose();
            return true;
        }

        public void Dispose()
        {
            m_loaded = false;
        }
    }
}

namespace AudienceNetwork.Samples
{
    // A namespace only reaches other assemblies through a type in it.
    class NamespaceMarker { }
}
