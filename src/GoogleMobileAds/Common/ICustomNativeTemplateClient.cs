using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // The custom native ad.
    public interface ICustomNativeTemplateClient 
    {
        // Returns the ID of the custom native template that defines the formatting
        // of the custom native ad.
        string GetTemplateId();

        // Returns the image corresponding to the image asset for the given key as
        // byte array.
        byte[] GetImageByteArray(string key);

        // Returns the list of asset names of any additional images/assets included
        // in the ad.
        List<string> GetAvailableAssetNames();

        // Returns the string value corresponding to the text asset for the given
        // key.
        string GetText(string key);

        // Simulates a click on an asset with a given key in a custom native ad.
        void PerformClick(string assetName);
        
        // Records an impression attributed to the currently displayed custom
        // native ad.
        void RecordImpression();
    }
}
