/*
 * Result of one deflate step: more input needed, block done, or finishing.
 */
namespace Ionic.Zlib
{
    internal enum BlockState
    {
        NeedMore = 0,
        BlockDone,
        FinishStarted,
        FinishDone,
    }
}
