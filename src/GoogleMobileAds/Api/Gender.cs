/*
 * Gender values for an ad request. Unknown is zero, so it is the enum's default.
 */
using UnityEngine;

namespace GoogleMobileAds.Api {
  public enum Gender {        
    Unknown,        
    Male,        
    Female
  }
}
