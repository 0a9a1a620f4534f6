/// <summary>
/// Fullscreen ads. The ad library picks the network itself; the placement names the ad.
/// </summary>
public class AdsManager
{
	public void ShowFullscreenAd(eAdNetwork network, string placement)
	{
		NMALibPlugin.NMALibManager.NMALaunchInterstitial(placement);
	}

	/// <summary>
	/// The ad library loads its ads itself, so there is nothing to cache ahead.
	/// </summary>
	public void CacheFullscreenAd(eAdNetwork network, string placement)
	{
	}
}
