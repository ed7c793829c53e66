using System.Collections.Generic;

namespace GoogleMobileAds.Common {
  /// <summary>
  /// The asset keys listed by GetAvailableAssetNames are the keys passed to GetImageByteArray,
  /// GetText and PerformClick to reach each part of one loaded ad.
  /// </summary>
  public interface ICustomNativeTemplateClient {
    // Returns the template ID of this custom native ad.
    string GetTemplateId();

    // Returns the image corresponding to the key as a byte array.  Typically this
    // will be a .png or a .jpg file.
    byte[] GetImageByteArray(string key);

    // Returns the list of available asset keys.
    List<string> GetAvailableAssetNames();

    // Returns the string corresponding to the key.
    string GetText(string key);

    // Performs a click corresponding to the specified key.  This action is recorded
    // by Google Mobile Ads and helps attribute earnings to your app correctly.
    void PerformClick(string assetName);

    // Records an impression corresponding to this Native ad.  Typically when displaying
    // a Native ad, it's important to call this method to attribute earnings correctly.
    void RecordImpression();
  }
}
