using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the reward given to the user for watching a video ad.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { set; get; }
        /// <summary>
        /// A double, so fractional reward amounts are kept as given.
        /// </summary>
        public double Amount { set; get; }
    } // public class Reward : EventArgs

} // namespace GoogleMobileAds.Api
