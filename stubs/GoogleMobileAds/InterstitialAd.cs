// Stand-in for Google Mobile Ads' InterstitialAd: loading only marks it loaded, and Show shows no real ad.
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

        public void Show()
        {
            Debug.Log("[ads] Google Mobile Ads stand-in showed no interstitial ad (unit " + adUnitId + ")");
        }
    }
}
