// Stand-in for Google Mobile Ads' InterstitialAd: loading only marks it loaded, and Show shows no real ad, once per load.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = request != null;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Once per load.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("[ads] Google Mobile Ads stand-in showed no interstitial ad (unit " + adUnitId + ")");
        }
    }
}
