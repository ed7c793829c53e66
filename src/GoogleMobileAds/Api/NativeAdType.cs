/*
 * Lists the kinds of native ad; custom templates are the only kind.
 */
namespace GoogleMobileAds.Api {
  public enum NativeAdType {

    CustomTemplate,
  }
}
