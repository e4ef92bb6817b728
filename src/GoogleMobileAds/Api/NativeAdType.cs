namespace GoogleMobileAds.Api {
  // Sets the type of native ad to request.
  public enum NativeAdType {    
    /// <summary>
    /// The only member, so it is value 0 and the default.
    /// </summary>
    CustomTemplate,
    
  }
}
