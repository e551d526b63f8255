/*
 * Declares audio callback delegates for rendering, sending, device changes, input and output
 * state, participant updates, and receiving, sending and volume changes. Each public delegate is
 * paired with an internal stdcall-marshalled one that takes the internal info struct by reference.
 * Enums for input, output and overall audio status follow.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.RTCAudio
{
    public delegate void OnAudioBeforeRenderCallback(ref AudioBeforeRenderCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnAudioBeforeRenderCallbackInternal(ref AudioBeforeRenderCallbackInfoInternal data);

    public delegate void OnAudioBeforeSendCallback(ref AudioBeforeSendCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnAudioBeforeSendCallbackInternal(ref AudioBeforeSendCallbackInfoInternal data);

    public delegate void OnAudioDevicesChangedCallback(ref AudioDevicesChangedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnAudioDevicesChangedCallbackInternal(ref AudioDevicesChangedCallbackInfoInternal data);

    public delegate void OnAudioInputStateCallback(ref AudioInputStateCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnAudioInputStateCallbackInternal(ref AudioInputStateCallbackInfoInternal data);

    public delegate void OnAudioOutputStateCallback(ref AudioOutputStateCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnAudioOutputStateCallbackInternal(ref AudioOutputStateCallbackInfoInternal data);

    public delegate void OnParticipantUpdatedCallback(ref ParticipantUpdatedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnParticipantUpdatedCallbackInternal(ref ParticipantUpdatedCallbackInfoInternal data);

    public delegate void OnUpdateParticipantVolumeCallback(ref UpdateParticipantVolumeCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateParticipantVolumeCallbackInternal(ref UpdateParticipantVolumeCallbackInfoInternal data);

    public delegate void OnUpdateReceivingCallback(ref UpdateReceivingCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateReceivingCallbackInternal(ref UpdateReceivingCallbackInfoInternal data);

    public delegate void OnUpdateReceivingVolumeCallback(ref UpdateReceivingVolumeCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateReceivingVolumeCallbackInternal(ref UpdateReceivingVolumeCallbackInfoInternal data);

    public delegate void OnUpdateSendingCallback(ref UpdateSendingCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateSendingCallbackInternal(ref UpdateSendingCallbackInfoInternal data);

    public delegate void OnUpdateSendingVolumeCallback(ref UpdateSendingVolumeCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateSendingVolumeCallbackInternal(ref UpdateSendingVolumeCallbackInfoInternal data);

    public enum RTCAudioInputStatus : int
    {
        Idle = 0,
        Recording = 1,
        RecordingSilent = 2,
        RecordingDisconnected = 3,
        Failed = 4,
    }

    public enum RTCAudioOutputStatus : int
    {
        Idle = 0,
        Playing = 1,
        Failed = 2,
    }

    public enum RTCAudioStatus : int
    {
        Unsupported = 0,
        Enabled = 1,
        Disabled = 2,
        AdminDisabled = 3,
        NotListeningDisabled = 4,
    }
}
