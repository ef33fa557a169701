/*
 * Carries a URL with its width and height, description, manufacturer and a reserved field, all as
 * fixed inline byte arrays packed without padding.
 */
using System.Runtime.InteropServices;
namespace PlayerSDKLib.SDKWrapper
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct URLINFO
    {
        /// <summary>
        /// These 257 inline bytes put m_dwWidth at offset 257 and m_szDesc at 265.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257, ArraySubType = UnmanagedType.I1)]
        public byte[] m_szUrl;
        public uint m_dwWidth;
        public uint m_dwHeight;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_szDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_manuFactory;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_reserve;
    }
}
