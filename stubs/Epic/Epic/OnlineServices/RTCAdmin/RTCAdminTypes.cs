/*
 * Declares kick, join-token and hard-mute completion callbacks, each paired with an internal
 * stdcall form.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.RTCAdmin
{
    public delegate void OnKickCompleteCallback(ref KickCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnKickCompleteCallbackInternal(ref KickCompleteCallbackInfoInternal data);

    public delegate void OnQueryJoinRoomTokenCompleteCallback(ref QueryJoinRoomTokenCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryJoinRoomTokenCompleteCallbackInternal(ref QueryJoinRoomTokenCompleteCallbackInfoInternal data);

    public delegate void OnSetParticipantHardMuteCompleteCallback(ref SetParticipantHardMuteCompleteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnSetParticipantHardMuteCompleteCallbackInternal(ref SetParticipantHardMuteCompleteCallbackInfoInternal data);
}
