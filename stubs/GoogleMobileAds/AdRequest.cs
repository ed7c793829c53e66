// Stand-in for Google Mobile Ads' AdRequest: an empty request; no real ad is asked for.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
