using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event args passed to the OnAdFailedToLoad event.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Describes why the ad failed to load; stays null if never assigned.
        /// </summary>
        public string Message { get; set; }
    }
}
