/*
 * Declares the sanctions query callback pair.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sanctions
{
    public delegate void OnQueryActivePlayerSanctionsCallback(ref QueryActivePlayerSanctionsCallbackInfo data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void OnQueryActivePlayerSanctionsCallbackInternal(ref QueryActivePlayerSanctionsCallbackInfoInternal data);
}
