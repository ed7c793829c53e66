using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the event arguments for when a custom native ad is clicked.
    /// </summary>
    public class CustomNativeEventArgs : System.EventArgs
    {
        /// <summary>
        /// The custom native ad that was clicked; null until assigned.
        /// </summary>
        public CustomNativeTemplateAd nativeAd { set; get; }
    }
} // namespace GoogleMobileAds.Api
