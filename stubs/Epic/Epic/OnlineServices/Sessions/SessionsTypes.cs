/*
 * Declares session callback delegates for start, end, update and destroy, joins, player
 * registration, invites and search results. Each public delegate is paired with an internal
 * stdcall-marshalled one that takes the internal info struct by reference. Enums for session
 * permission level and attribute advertising follow.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
    public delegate void OnDestroySessionCallback(ref DestroySessionCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnDestroySessionCallbackInternal(ref DestroySessionCallbackInfoInternal data);

    public delegate void OnEndSessionCallback(ref EndSessionCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnEndSessionCallbackInternal(ref EndSessionCallbackInfoInternal data);

    public delegate void OnJoinSessionAcceptedCallback(ref JoinSessionAcceptedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnJoinSessionAcceptedCallbackInternal(ref JoinSessionAcceptedCallbackInfoInternal data);

    public delegate void OnJoinSessionCallback(ref JoinSessionCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnJoinSessionCallbackInternal(ref JoinSessionCallbackInfoInternal data);

    public delegate void OnQueryInvitesCallback(ref QueryInvitesCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryInvitesCallbackInternal(ref QueryInvitesCallbackInfoInternal data);

    public delegate void OnRegisterPlayersCallback(ref RegisterPlayersCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnRegisterPlayersCallbackInternal(ref RegisterPlayersCallbackInfoInternal data);

    public delegate void OnRejectInviteCallback(ref RejectInviteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnRejectInviteCallbackInternal(ref RejectInviteCallbackInfoInternal data);

    public delegate void OnSendInviteCallback(ref SendInviteCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnSendInviteCallbackInternal(ref SendInviteCallbackInfoInternal data);

    public delegate void OnSessionInviteAcceptedCallback(ref SessionInviteAcceptedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnSessionInviteAcceptedCallbackInternal(ref SessionInviteAcceptedCallbackInfoInternal data);

    public delegate void OnSessionInviteReceivedCallback(ref SessionInviteReceivedCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnSessionInviteReceivedCallbackInternal(ref SessionInviteReceivedCallbackInfoInternal data);

    public delegate void OnStartSessionCallback(ref StartSessionCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnStartSessionCallbackInternal(ref StartSessionCallbackInfoInternal data);

    public delegate void OnUnregisterPlayersCallback(ref UnregisterPlayersCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUnregisterPlayersCallbackInternal(ref UnregisterPlayersCallbackInfoInternal data);

    public delegate void OnUpdateSessionCallback(ref UpdateSessionCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnUpdateSessionCallbackInternal(ref UpdateSessionCallbackInfoInternal data);

    public enum OnlineSessionPermissionLevel : int
    {
        PublicAdvertised = 0,
        JoinViaPresence = 1,
        InviteOnly = 2,
    }

    public enum SessionAttributeAdvertisementType : int
    {
        DontAdvertise = 0,
        Advertise = 1,
    }

    public delegate void SessionSearchOnFindCallback(ref SessionSearchFindCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void SessionSearchOnFindCallbackInternal(ref SessionSearchFindCallbackInfoInternal data);
}
