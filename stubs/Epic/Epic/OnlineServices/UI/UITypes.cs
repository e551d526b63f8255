/*
 * Declares overlay UI callback pairs for display settings, friends and block or report dialogs,
 * plus a notification corner enum.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
    public enum NotificationLocation : int
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3,
    }

    public delegate void OnDisplaySettingsUpdatedCallback(ref OnDisplaySettingsUpdatedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnDisplaySettingsUpdatedCallbackInternal(ref OnDisplaySettingsUpdatedCallbackInfoInternal data);

    public delegate void OnHideFriendsCallback(ref HideFriendsCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnHideFriendsCallbackInternal(ref HideFriendsCallbackInfoInternal data);

    public delegate void OnShowBlockPlayerCallback(ref OnShowBlockPlayerCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnShowBlockPlayerCallbackInternal(ref OnShowBlockPlayerCallbackInfoInternal data);

    public delegate void OnShowFriendsCallback(ref ShowFriendsCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnShowFriendsCallbackInternal(ref ShowFriendsCallbackInfoInternal data);

    public delegate void OnShowReportPlayerCallback(ref OnShowReportPlayerCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnShowReportPlayerCallbackInternal(ref OnShowReportPlayerCallbackInfoInternal data);
}
