// Stand-in for Google Mobile Ads' CustomNativeTemplateAd: the type CustomNativeEventArgs names; no real ad.
namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
