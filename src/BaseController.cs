/*
 * Defines the contract between AdsService and each ad network controller. There are six events
 * that the service subscribes to, plus virtual show and cache methods that subclasses override.
 * Each Call helper raises its event only when it has a subscriber. The default methods do nothing
 * and report no fill.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
    public delegate void OnAdCompleteEvent(string location);

    public delegate void OnAdOpeningEvent(string location);

    public delegate void OnClearStaticQueueEvent(string location);

    public delegate void OnClearVideoQueueEvent(string location);

    public delegate void OnProcessStaticQueueEvent(string location);

    public delegate void OnProcessVideoQueueEvent(string location, bool incentivized);

    /// <summary>
    /// Set by subclasses when a request starts, so that later asynchronous callbacks can report
    /// which location the ad was for.
    /// </summary>
    protected string location;

    public event OnAdCompleteEvent OnAdComplete;

    public event OnAdOpeningEvent OnAdOpening;

    public event OnProcessVideoQueueEvent OnProcessVideoQueue;

    public event OnProcessStaticQueueEvent OnProcessStaticQueue;

    public event OnClearVideoQueueEvent OnClearVideoQueue;

    public event OnClearStaticQueueEvent OnClearStaticQueue;

    protected void CallOnClearStaticQueue(string location)
    {
        if (OnClearStaticQueue != null) OnClearStaticQueue(location);
    }

    protected void CallOnProcessStaticQueue(string location)
    {
        if (OnProcessStaticQueue != null) OnProcessStaticQueue(location);
    }

    protected void CallOnClearVideoQueue(string location)
    {
        if (OnClearVideoQueue != null) OnClearVideoQueue(location);
    }

    protected void CallOnProcessVideoQueue(string location,bool incentivized)
    {
        if (OnProcessVideoQueue != null) OnProcessVideoQueue(location, incentivized);
    }

    protected void CallOnAdComplete(string location)
    {
        if (OnAdComplete != null) OnAdComplete(location);
    }

    protected void CallOnAdOpening(string location)
    {
        if (OnAdOpening != null) OnAdOpening(location);
    }

    /// <summary>
    /// An override should raise OnClearVideoQueue after showing an ad, or OnProcessVideoQueue when
    /// it cannot show one. This default raises neither, so AdsService records the network as failed
    /// and the walk stops without trying any further network.
    /// </summary>
    public virtual bool PlayVideoWithBackup(string location, bool incentivized)
    {
        return false;
    }

    public virtual bool ShowStaticInterstitialWithBackup(string location)
    {
        return false;
    }

    public virtual bool PlayVideo(string location)
    {
        return false;
    }

    public virtual bool ShowStaticInterstitial(string location)
    {
        return false;
    }

    public virtual void CacheVideo(string location)
    {
    }

    public virtual void CacheRewardVideo(string location)
    {
    }

    public virtual void CacheStaticInterstitial(string location)
    {
    }
}
