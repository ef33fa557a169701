/*
 * Mirrors a native record of remote stream transport details (video and audio RTP/RTCP ports,
 * outer and mapped IP text, stream type and mapped port). Pack = 1 lays the fields out back to
 * back with no padding, so it can be exchanged with native code byte for byte.
 */
using System.Runtime.InteropServices;
namespace PlayerSDKLib.SDKWrapper
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TStreamTranRemote
    {
        public ushort STRemoteVideoRtpPort;		/*视频RTP通道端口*/
        public ushort STRemoteVideoRtcpPort;		/*视频RTCP通道端口*/
        public ushort STRemoteAudioRtpPort;		/*音频RTP通道端口*/
        public ushort STRemoteAudioRtcpPort;		/*音频RTCP通道端口*/
        /// <summary>
        /// Each of the three byte arrays is stored inline as 65 bytes, so STRemoteNatPort starts at
        /// 4*2 + 3*65 = 203 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 + 1, ArraySubType = UnmanagedType.I1)]
        public byte[] STRemoteIP;		/*外层IP*/
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 + 1, ArraySubType = UnmanagedType.I1)]
        public byte[] STRemoteNatIP;		/*内层IP--出网映射IP*/
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 + 1, ArraySubType = UnmanagedType.I1)]
        public byte[] RemoteStreamType;     //流类型
        public uint STRemoteNatPort;		/*出网映射端口*/
    }
}
