/*
 * Describes a TV wall for native interop: its ID, domain, name, TV count, style code, base64
 * custom style data, description, creation time and client ID, plus a decoder binding list reached
 * through a pointer. With Pack = 1, field order and array sizes alone fix the native offsets.
 */
using System.Runtime.InteropServices;
namespace PlayerSDKLib.SDKWrapper
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TTvWallInfoData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_TvWallID;
        public IDs m_domainId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_name;
        public uint m_tvNum;
        public uint m_tvwallStyle;                      //电视墙风格（1:麦哲伦风格  2:自定义风格）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1281, ArraySubType = UnmanagedType.I1)]
        public byte[] m_tvwallCustomStyleData ;					//自定义电视墙风格用到的资源，存储为base64字符数组
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] m_desc;
        /// <summary>
        /// This field is private but still part of the sequential layout, so removing it would
        /// shift every later field by four bytes.
        /// </summary>
        uint m_createTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65, ArraySubType = UnmanagedType.I1)]
        public byte[] m_tClientID;
        public uint m_tvDecoderBindListSize;
        /// <summary>
        /// Only the address is carried; marshaling does not copy the list it points to.
        /// </summary>
        public unsafe char* m_pTvDecoderBindList;
    }
}
