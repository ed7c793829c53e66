using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common {
  /// <summary>
  /// LoadAd returns nothing, so results arrive only through these two events.
  /// </summary>
  public interface IAdLoaderClient {
    // Invoked when the ad fails to load.
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    // Invoked with a successful native ad load.
    event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

    // Loads an ad for the given request.
    void LoadAd(AdRequest request);
  }
}
