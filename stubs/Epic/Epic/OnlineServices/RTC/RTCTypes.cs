/*
 * Declares RTC callback delegates, each public one paired with an internal stdcall-marshalled
 * form, plus a joined/left participant status enum.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.RTC
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnBlockParticipantCallbackInternal(ref BlockParticipantCallbackInfoInternal data);

    public delegate void OnDisconnectedCallback(ref DisconnectedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnDisconnectedCallbackInternal(ref DisconnectedCallbackInfoInternal data);

    public delegate void OnJoinRoomCallback(ref JoinRoomCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnJoinRoomCallbackInternal(ref JoinRoomCallbackInfoInternal data);

    public delegate void OnLeaveRoomCallback(ref LeaveRoomCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnLeaveRoomCallbackInternal(ref LeaveRoomCallbackInfoInternal data);

    public delegate void OnParticipantStatusChangedCallback(ref ParticipantStatusChangedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnParticipantStatusChangedCallbackInternal(ref ParticipantStatusChangedCallbackInfoInternal data);

    public enum RTCParticipantStatus : int
    {
        Joined = 0,
        Left = 1,
    }
}
