using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    internal class ShenGuangPlaySDK
    {
        /// <summary>
        /// The path is relative to the process's search location, the same as for the other vendor
        /// libraries.
        /// </summary>
        private const string ShenGuangPLAYSDKDLL = @"SDK\ShenGuang\VSK_OvPlayLib.dll";

        /// <summary>
        /// Use SetStreamOpenMode to indicate that currently opened
        /// input data stream is a live stream.
        /// </summary>
        public const int OV_PLAY_MODE_LIVESTREAM = 0;
        /// <summary>
        /// Use SetStreamOpenMode to indicate that currently opened
        /// input data stream is a file stream.
        /// </summary>
        public const int OV_PLAY_MODE_FILESTREAM = 1;        
        /// <summary>
        /// Use SetStreamOpenMode to indicate that currently opened
        /// input data is an opened local file.
        /// </summary>
        public const int OV_PLAY_MODE_LOCALFILE = 2;

        /// <summary>
        /// The same three modes under the names MZMPlayer gives them.
        /// </summary>
        public enum OV_PLAY_MODE
        {
            OV_STREAM_MODE_REALTIME = OV_PLAY_MODE_LIVESTREAM,
            OV_STREAM_MODE_PLAYBACK = OV_PLAY_MODE_FILESTREAM,
            OV_STREAM_MODE_FILE = OV_PLAY_MODE_LOCALFILE
        }

        /// <summary>
        /// Codes 100 to 107 are those reported by OV_Play_GetLastError after a call returns false.
        /// </summary>
        public const int OV_PLAY_ERROR_BAD_PARAMETER = 100;
        public const int OV_PLAY_ERROR_WRONG_ORDER = 101;                //No allowed to do in current mode
        public const int OV_PLAY_ERROR_INIT_ERROR = 102;                 //Operation fails during initialize
        public const int OV_PLAY_ERROR_INVALID_PORT = 103;               //Too more opened ports. Out of bound
        public const int OV_PLAY_ERROR_INSUF_MEMORY = 104;               //Insufficient memory to new memory
        public const int OV_PLAY_ERROR_RENDER_ERROR = 105;               //Operation fails during rendering.
        public const int OV_PLAY_ERROR_BUFFER_FULL = 106;                //InputData fail because buffer overflows
        public const int OV_PLAY_ERROR_NOT_SURPORT = 107;                //Sorry, this operation currently not supported.

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern int OV_Play_GetLastError();


        //播放方式设置
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_SetStreamOpenMode( int lPort, int nMode);


        /// <summary>
        /// The header buffer and the pool size are both given in bytes, and a port has to be opened
        /// before data can be fed into it.
        /// </summary>
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_OpenStream(int lPort, IntPtr pcHeaderBuf, int nSize, int nBufPoolSize );

        /// <summary>
        /// Opens a local file on a port set to OV_PLAY_MODE_LOCALFILE; OV_Play_Play then plays it.
        /// </summary>
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_OpenFile(int lPort, string szFileName);

        /// <summary>
        /// Returns false with OV_PLAY_ERROR_BUFFER_FULL when the pool has no room for dwSize more
        /// bytes.
        /// </summary>
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_InputData(int lPort, IntPtr pBuf, int dwSize);


        /// <summary>
        /// The enum is based on uint so that it matches the native unsigned argument. The DUMMY
        /// value 0xffffffff fills all 32 bits.
        /// </summary>
        public enum OV_PLAY_SPEED : uint
        {
            OV_SPEED_SLOW_4      = 1, // 1/4 normal speed
            OV_SPEED_SLOW_2      = 2, // 1/2 normal speed
            OV_SPEED_NORMAL      = 3, // normal speed
            OV_SPEED_FAST_2      = 4, // 2 times normal speed
            OV_SPPED_FAST_4      = 5, // 4 times normal speed
            OV_SPEED_DUMMY       = 0xffffffff // 未知
        }

        [DllImport(ShenGuangPLAYSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_Play(int lPort,IntPtr hWnd);

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_Pause(int lPort,bool bIsPause);

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_Stop(int lPort);

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_FrameStep(int lPort);

        //获取已经播放的时间，当返回-1时表示失败
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern int OV_Play_GetPlayedTime(int lPort);


        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_SetPlaySpeed(int lPort,OV_PLAY_SPEED ovSpeed );

        //抓图
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_GetCurrentImage(int lPort,string szFileName );

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern int OV_Play_GetFileTime(int lPort);

        /// <summary>
        /// The position is passed as a 4-byte float, matching the value read back by
        /// OV_Play_GetPlayPos.
        /// </summary>
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_SetPlayPos(int lPort,float fPos);

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern float OV_Play_GetPlayPos( int lPort );

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_SetVolume(int lPort,int dwVolume);

        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern int OV_Play_GetVolume(int lPort );
        //==========================================================================

        //声音控制
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_PlaySound(int lPort);

        //声音控制
        [DllImport(ShenGuangPLAYSDKDLL,CallingConvention = CallingConvention.StdCall)]
        public static extern bool OV_Play_StopSound(int lPort);
    }
}
