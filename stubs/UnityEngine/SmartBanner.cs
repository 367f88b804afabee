// Stand-in for the ad object's receiver (an ad service is not rebuilt here): the game tells it to
// drop its banner; it only keeps whether the banner is still shown.
using UnityEngine;

public class SmartBanner : MonoBehaviour
{
	public bool BannerShown = true;

	public void DestroySmartBanner()
	{
		BannerShown = false;
	}
}
