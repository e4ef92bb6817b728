/*
 * Selects the deflate strategy. Default is zero, so it is also the enum's default value.
 */
namespace Ionic.Zlib
{
    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2,
    }
}
