/*
 * Declares a playback status enum and a callback message struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
    public enum AudioPlayback_Status : int
    {
        AudioPlayback_Undefined = 0,
        AudioPlayback_Playing = 1,
        AudioPlayback_Paused = 2,
        AudioPlayback_Idle = 3,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CallbackMsg_t
    {
        public int m_hSteamUser;
        public int m_iCallback;
        public IntPtr m_pubParam;
        public int m_cubParam;
    }
}
