/*
 * Sequential layout with 8-byte packing fixes the field order and alignment for sharing with
 * native code.
 */
using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CallbackMsg_t
    {
        public int m_hSteamUser;
        public int m_iCallback;
        public IntPtr m_pubParam;
        public int m_cubParam;
    }
}
