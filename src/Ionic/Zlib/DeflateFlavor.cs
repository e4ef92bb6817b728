/*
 * Internal choice among the store, fast and slow deflate paths.
 */
namespace Ionic.Zlib
{
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}
