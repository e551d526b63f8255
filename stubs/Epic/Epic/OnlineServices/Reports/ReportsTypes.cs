/*
 * Declares the behavior-report completion callback pair and report categories.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Reports
{
    public delegate void OnSendPlayerBehaviorReportCompleteCallback(ref SendPlayerBehaviorReportCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnSendPlayerBehaviorReportCompleteCallbackInternal(ref SendPlayerBehaviorReportCompleteCallbackInfoInternal data);

    public enum PlayerReportsCategory : int
    {
        Invalid = 0,
        Cheating = 1,
        Exploiting = 2,
        OffensiveProfile = 3,
        VerbalAbuse = 4,
        Scamming = 5,
        Spamming = 6,
        Other = 7,
    }
}
