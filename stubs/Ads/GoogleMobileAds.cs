// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api, the 4.x generation with
// RewardedAd; an outside SDK, not in this repo): only what AdmobController calls. Loads fill at
// once; a shown ad opens and closes at once, raising the events the SDK would, and a rewarded one
// grants its reward first. MobileAds.fill = false (not in the SDK; for tests) makes every load fail
// with the failed-to-load event.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Loads finish inside LoadAd rather than later as in the SDK, and a shown ad opens and closes
    /// within Show; a load raises only the failed-to-load event, never a loaded one.
    /// </summary>
    public static class MobileAds
    {
        /// <summary>Test switch: when false, loads do not fill.</summary>
        public static bool fill = true;

        public static void Initialize(string appId)
        {
        }

        internal static bool Load(string kind)
        {
            if (!fill) Console.Out.WriteLine("[Ad] AdMob " + kind + " not filled");
            return fill;
        }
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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("smart");

        readonly string name;

        AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>A loaded banner shows itself, as the SDK's does.</summary>
    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            if (MobileAds.Load("banner"))
                Console.Out.WriteLine("[Ad] AdMob banner " + adUnitId + " (" + size + ") loaded and shown at " + position);
        }

        public void SetPosition(AdPosition adPosition)
        {
            position = adPosition;
            Console.Out.WriteLine("[Ad] AdMob banner moved to " + position);
        }

        public void Show()
        {
            Console.Out.WriteLine("[Ad] AdMob banner shown at " + position);
        }

        public void Hide()
        {
            Console.Out.WriteLine("[Ad] AdMob banner hidden");
        }

        /// <summary>
        /// Destroy only prints here, and Show and Hide still print after it, whereas the SDK
        /// releases the banner view.
        /// </summary>
        public void Destroy()
        {
            Console.Out.WriteLine("[Ad] AdMob banner destroyed");
        }
    }

    /// <summary>Shows once per load.</summary>
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.Load("interstitial");
            if (!loaded && OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.Out.WriteLine("[Ad] AdMob interstitial " + adUnitId + " shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    /// <summary>Shows once per load.</summary>
    public class RewardedAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public RewardedAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.Load("rewarded ad");
            if (!loaded && OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdErrorEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            // The reward here is always granted, with a fixed type and amount, whereas the SDK
            // grants it only when the user watches enough of the ad and takes the amount from the
            // ad unit's settings.
            Reward reward = new Reward { Type = "reward", Amount = 1 };
            Console.Out.WriteLine("[Ad] AdMob rewarded ad " + adUnitId + " shown, " + reward.Amount + " " + reward.Type + " granted");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnUserEarnedReward != null) OnUserEarnedReward(this, reward);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
