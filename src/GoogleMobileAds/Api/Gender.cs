namespace GoogleMobileAds.Api {
  /// <summary>
  /// This enum specifies possible gender options for ad targeting.
  /// </summary>
  public enum Gender {
    /// <summary>
    /// Unknown is listed first, so it is the default value 0.
    /// </summary>
    Unknown, Male, Female
  }

}
