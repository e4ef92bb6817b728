/*
 * How much pending output a zlib stream flushes on a call, from none up to finish.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
