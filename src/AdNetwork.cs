/// <summary>
/// The ad networks AdsService can list in its priority arrays.
/// </summary>
public enum AdNetwork
{
    ADMOB,
    APPLOVIN,
    FBAUDIENCE_NETWORK
}
