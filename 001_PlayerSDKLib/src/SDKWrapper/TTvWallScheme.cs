/*
 * Holds a TV wall scheme record laid out for native code: scheme number, client ID, owner type,
 * scheme name, wall ID and a pointer to the TV array with its real size.
 */
using System.Runtime.InteropServices;
namespace PlayerSDKLib.SDKWrapper
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TTvWallScheme
    {
        /// <summary>
        /// This field is private yet still takes the first four bytes, so m_tClientID starts at
        /// offset 4 and byOwnerType at 69.
        /// </summary>
        uint schemeSN;//方案编号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65, ArraySubType = UnmanagedType.I1)]
        public byte[] m_tClientID;
        public byte byOwnerType;                                          /* 1-用户 0-全局 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] schemeName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] tvWallId;
        public unsafe char* tvSchemeTvArray;
        public int tvSchemeTvArrayRealSize;                       //实际tvSchemeTvArray大小
    }
}
