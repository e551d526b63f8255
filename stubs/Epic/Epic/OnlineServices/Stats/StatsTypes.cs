/*
 * Declares stat ingest and query completion callback pairs.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Stats
{
    public delegate void OnIngestStatCompleteCallback(ref IngestStatCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnIngestStatCompleteCallbackInternal(ref IngestStatCompleteCallbackInfoInternal data);

    public delegate void OnQueryStatsCompleteCallback(ref OnQueryStatsCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryStatsCompleteCallbackInternal(ref OnQueryStatsCompleteCallbackInfoInternal data);
}
