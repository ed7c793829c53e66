/*
 * Loads a Google Mobile Ads interstitial on start and, one second later, shows it once if it has
 * loaded and the play time saved in PlayerPrefs under "AdTimer" has reached 180 seconds; showing
 * the ad resets that total to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class InterstitialAdHandler : MonoBehaviour
{

    GoogleMobileAds.Api.InterstitialAd interstitial;

    private float timer = 0f;
    public bool updateTimer = true;
    private bool stopUpdating = false;
    private bool adShown = false;

    // Use this for initialization
    void Start () {
        RequestInterstitialAd();
        StartCoroutine(ShowNumerator());
    }

    void Update () {
        if (updateTimer)
        {
            // Adds each frame's duration to the saved total, so play time toward the threshold
            // carries over between sessions.
            PlayerPrefs.SetFloat("AdTimer", PlayerPrefs.GetFloat("AdTimer") + Time.deltaTime);
        }
    }
	
    void RequestInterstitialAd()
    {

        string adUnitId = "YOUR_AD_UNIT_ID";
        interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
    IEnumerator ShowNumerator()
    {
        // This is the only show attempt; if loading hasn't finished by then, this class doesn't
        // try again.
        yield return new WaitForSeconds(1);
        ShowInterstitialAd();
    }
    void ShowInterstitialAd()
    {
        if (interstitial == null)
        {
            return;
        }
        if (PlayerPrefs.GetFloat("AdTimer") < 180)
        {
            return;
        }
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            PlayerPrefsX.SetBool("FirstAdShown", true);
            PlayerPrefs.SetFloat("AdTimer", 0);
        }
    }
    
}
