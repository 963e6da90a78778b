// Stand-in for the AdMob ad plug-in: it shows no ad and only logs what it was asked.
using UnityEngine;

public class AdmobAd
{
	static AdmobAd instance;

	public static AdmobAd Instance() => instance ?? (instance = new AdmobAd());

	public void LoadInterstitialAd(bool isHiddenOnLoad) { Debug.Log("AdmobAd: load interstitial"); }

	public void ShowInterstitialAd() { Debug.Log("AdmobAd: show interstitial"); }
}
