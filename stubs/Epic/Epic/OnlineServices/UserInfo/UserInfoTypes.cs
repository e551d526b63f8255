/*
 * Declares user info query callback pairs, plain, by display name and by external account.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
    public delegate void OnQueryUserInfoByDisplayNameCallback(ref QueryUserInfoByDisplayNameCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryUserInfoByDisplayNameCallbackInternal(ref QueryUserInfoByDisplayNameCallbackInfoInternal data);

    public delegate void OnQueryUserInfoByExternalAccountCallback(ref QueryUserInfoByExternalAccountCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryUserInfoByExternalAccountCallbackInternal(ref QueryUserInfoByExternalAccountCallbackInfoInternal data);

    public delegate void OnQueryUserInfoCallback(ref QueryUserInfoCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryUserInfoCallbackInternal(ref QueryUserInfoCallbackInfoInternal data);
}
