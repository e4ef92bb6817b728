/*
 * Screen anchors for placing an ad: top and bottom edges, the four corners, or the centre.
 */
using UnityEngine;

namespace GoogleMobileAds.Api{
    public enum AdPosition{       
        Top,        
        Bottom,        
        TopLeft,        
        TopRight,        
        BottomLeft,        
        BottomRight,        
        Center
    }
}
