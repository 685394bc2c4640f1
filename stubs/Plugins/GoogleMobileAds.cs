// Stand-in for the mobile ads plug-in: a plain ad service that loads at once and prints when an
// interstitial is shown. No ad is fetched. Not the plug-in's code.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }
		public void Show() { Console.WriteLine("[ad] interstitial " + adUnitId + " shown"); }
		public void Destroy() { loaded = false; }
	}
}
