// Google Mobile Ads stand-in (GoogleMobileAds.Api), standing in for the ad network: there is no
// network here. LoadAd marks an ad loaded and raises OnAdLoaded; Show on a loaded ad unloads it and
// raises OnAdOpening, for a rewarded video also OnAdStarted and OnAdRewarded, then OnAdClosed; Show on
// an unloaded ad does nothing.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }
        public static void Initialize(string appId) { AppId = appId; }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public enum Gender { Male }
    public enum AdPosition { Bottom }
    public class AdSize { public static readonly AdSize SmartBanner = new AdSize(); }
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class Reward : EventArgs { public string Type; public double Amount; }

    public class AdRequest
    {
        public List<string> TestDevices, Keywords;
        public Dictionary<string, string> Extras;
        public Gender? Gender;
        public DateTime? Birthday;
        public bool? ChildDirected;

        /// Keeps what it is given.
        public class Builder
        {
            readonly AdRequest request = new AdRequest { TestDevices = new List<string>(), Keywords = new List<string>(), Extras = new Dictionary<string, string>() };
            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { request.Keywords.Add(keyword); return this; }
            public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
            public Builder SetBirthday(DateTime birthday) { request.Birthday = birthday; return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { request.ChildDirected = tag; return this; }
            public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    public abstract class AdBase
    {
        bool loaded;
        protected string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Loading cannot fail here, so OnAdFailedToLoad is never raised, unlike the plugin when a
        /// request fails.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }
        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("ad shown: " + GetType().Name + " " + adUnitId);
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Play();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Play() { }
    }

    /// <summary>
    /// Showing a banner here raises OnAdOpening and OnAdClosed and leaves it unloaded; in the
    /// plugin Show only makes a hidden banner visible again, with no events.
    /// </summary>
    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
    }

    public class RewardBasedVideoAd : AdBase
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            LoadAd(request);
        }

        /// The video plays to its end and pays one reward.
        protected override void Play()
        {
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            // The reward is fixed at one of type "reward", while in the plugin both come from the
            // ad unit's settings.
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
        }
    }
}
