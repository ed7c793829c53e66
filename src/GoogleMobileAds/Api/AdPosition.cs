namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ad positions.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top, top-center
        /// </summary>
        Top,

        /// <summary>
        /// Bottom, bottom-center
        /// </summary>
        Bottom,

        /// <summary>
        /// Top left
        /// </summary>
        TopLeft,

        /// <summary>
        /// Top right
        /// </summary>
        TopRight,

        /// <summary>
        /// Bottom left
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Bottom right
        /// </summary>
        BottomRight,

        /// <summary>
        /// Vertical and horizontal center
        /// </summary>
        Center
    }
}
