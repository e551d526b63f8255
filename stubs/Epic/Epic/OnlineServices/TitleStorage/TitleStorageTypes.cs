/*
 * Declares title storage callback pairs for queries, reads, progress and cache deletion; read-data
 * callbacks return a ReadResult, numbered from 1.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
    public delegate void OnDeleteCacheCompleteCallback(ref DeleteCacheCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnDeleteCacheCompleteCallbackInternal(ref DeleteCacheCallbackInfoInternal data);

    public delegate void OnFileTransferProgressCallback(ref FileTransferProgressCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnFileTransferProgressCallbackInternal(ref FileTransferProgressCallbackInfoInternal data);

    public delegate void OnQueryFileCompleteCallback(ref QueryFileCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryFileCompleteCallbackInternal(ref QueryFileCallbackInfoInternal data);

    public delegate void OnQueryFileListCompleteCallback(ref QueryFileListCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryFileListCompleteCallbackInternal(ref QueryFileListCallbackInfoInternal data);

    public delegate void OnReadFileCompleteCallback(ref ReadFileCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnReadFileCompleteCallbackInternal(ref ReadFileCallbackInfoInternal data);

    public delegate ReadResult OnReadFileDataCallback(ref ReadFileDataCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ReadResult OnReadFileDataCallbackInternal(ref ReadFileDataCallbackInfoInternal data);

    public enum ReadResult : int
    {
        RrContinuereading = 1,
        RrFailrequest = 2,
        RrCancelrequest = 3,
    }
}
