/*
 * Declares the managed side of a native recorder network library: entry points loaded from one DLL
 * path, the sequential structs they marshal, two callback delegate types and two error codes.
 * NS_NET_Login returns an int that the other calls take as UserID. NS_NET_SearchFile returns a
 * handle that NS_NET_SearchNextFile reads one FILE_INFO at a time, until NS_NET_SearchFileClose
 * closes it. Playback and download also take a FILE_INFO by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// Every member is a constant, a nested type or a static extern, so the class holds no state of
    /// its own.
    /// </summary>
    internal class MZMSDK
    {
        /// <summary>
        /// Every import in this class names this one path, so relocating the library means changing
        /// only this constant.
        /// </summary>
        private const string MZMSDKDLL = @"SDK\MZM\NSDEVNET.dll";

        #region 数据结构


        /// <summary>
        /// 设备账户权限
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USER_PRIVILEGE
        {
            /// <summary>
            /// Five ints with no padding, 20 bytes. NS_NET_Login takes this by reference, so field
            /// order and types must stay as they are to match the native record.
            /// </summary>
            public int normal_sys_set;
            public int local_preview_channel;
            public int local_replay_channel;
            public int net_preview_channel;
            public int net_replay_channel;
        }

        /// <summary>
        /// 设备基本信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NVR_SYS_INFO
        {
            /// <summary>
            /// Six single bytes come first, so default sequential packing puts two padding bytes
            /// before vga_resolution to align it to 4. That places vga_resolution at offset 8,
            /// version at 12, reserved at 16 and release_date at 28, for 60 bytes in all.
            /// </summary>
            public byte video_chns;         //微型机NVR的视频通路数量、可接IPC的数量     
            public byte audio_chns;
            public byte alarmin_chns;       //报警输入数量
            public byte alarmout_chns;      //报警输出数量
            public byte serial_num;         //开放的串口数量

            public byte dec_pic_size;       //解码画面数量

            public int vga_resolution;      //本地VGA分辨率
            //GA_MODE_720P		
            //VGA_MODE_1080P	

            public int version;			//设备软件版本
            /// <summary>
            /// ByValArray arrays are laid out inline at exactly SizeConst elements; changing 12
            /// here or 32 below moves or resizes the native record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] reserved;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] release_date;
        }
        /// <summary>
        /// 远程文件回放时间结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_TIME
        {
            /// <summary>
            /// Eight ints, 32 bytes, holding calendar fields, unlike the single int times that
            /// SEARCH_COND and FILE_INFO carry.
            /// </summary>
            public int year;			//年		
            public int month;			//月		
            public int day;				//日		
            public int wday;			//星期
            public int hour;			//时		
            public int minute;			//分		
            public int second;			//秒		
            public int isdst;			//夏时制	
        }

        /// <summary>
        /// 文件查找信息结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SEARCH_COND
        {
            /// <summary>
            /// Four ints, 16 bytes, passed by reference to NS_NET_SearchFile.
            /// </summary>
            public int channel;   //通道
            public int type;		//类型
            public int start_time;	//搜索开始时间
            public int end_time;	//搜索结束时间
        }

        /// <summary>
        /// 设备中文件信息结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FILE_INFO
        {
            /// <summary>
            /// As in NVR_SYS_INFO, six bytes come before the first int, so file_no lands at offset
            /// 8 after two padding bytes. The struct is 24 bytes: 8 plus four ints of 4.
            /// </summary>
            public byte channel;		//录像所来自的通道
            public byte @lock;			//是否锁定 
            public byte disk_no;		//录像所在物理硬盘的序号
            public byte partition_no;	//录像所在硬盘上的分区(0 - 3)
            public byte segment_no;		//录像在分区中的段起始序号	
            public byte type;			//录像类型
            public int  file_no;		//文件编号
                                        //NET_EVENT
            public int start_time;	//录像起始时间
            public int end_time;		//录像结束时间
            public int size;			//文件大小				 
        }


        /// <summary>
        /// 视频透传信息结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TRANSPOND_INFO
        {
            /// <summary>
            /// reserve is char[], but the struct sets no CharSet, so the default Ansi marshaling
            /// makes each char one byte. Four ints plus 8 bytes gives 24 bytes.
            /// </summary>
            public int channel;			//开启指定通道号
                                        //-1表示开启NVR所有画面的视频透传 
            public int rate_type;		//主码流 0，0表示使用IPC的主码流；监控端的软硬件解码性能以具体情况为准
                                        //子码流 1，1表示使用IPC子码流		
            public int tran_mode;		//0表示标准解码播放；1表示IPC直连（基本上是）
            public int rate_size;		//前端接入产品的主码流或者子码流大小
                                        //0 - CIF, 1 - D1, 2 - 720P, 3 - 1080P
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] reserve;		//预留	
        }


        #endregion

        /// <summary>
        /// Codes of NS_NET_GetLastErr that MZMPlayer and ShenGuangPlayer act on: 2113 (not logged
        /// in) drops the session, 2116 is one of the codes a login is retried on.
        /// </summary>
        public enum SDK_ErrorCode
        {
            NET_DVR_INVALID_HANDLE = 2113,  //未登录，句柄无效
            NET_DVR_USER_LOGON = 2116       //已登录
        }


        /// <summary>
        /// 异常回调函数（异常包括：网络断线，预览断线，开启解码失败，录像下载数据写磁盘失败）
        /// </summary>
        /// <param name="Type">EXCEPT_INFO_MESS表示网络断线，录像下载数据写磁盘失败等工作异常，十六进制数值0001；
        /// EXCEPT_REALPLAY表示视频预览断线，十六进制数值0002；
        /// EXCEPT_REPLAY表示回放断线，十六进制数值0008；
        /// EXCEPT_DOWNLOAD表示录像下载断线，十六进制数值0004</param>
        /// <param name="UserID"> 是用户ID即是登录接口NS_NET_Login() 的返回值！</param>
        /// <param name="Handle">是视频预览断线，回放断线，录像下载断线中其中某一类型的句柄，代表哪一路断了！类型是EXCEPT_INFO_MESS
        /// 时此参数无意义可以忽略不用看它的数值。</param>
        /// <param name="pUser"></param>
        public delegate void NetExceptionCallBack(int Type, int UserID, int Handle, IntPtr pUser);

        /// <summary>
        /// 视频透传数据回调函数
        /// </summary>
        /// <param name="PlayHandle">播放句柄</param>
        /// <param name="DataType">数据类型</param>
        /// <param name="pBuffer">数据地址</param>
        /// <param name="BufferSize">数据大小</param>
        /// <param name="pUser">用户参数</param>
        public delegate void DataPlayCallBack(int PlayHandle, int DataType, IntPtr pBuffer, int BufferSize, IntPtr pUser);

        /// <summary>
        /// The delegate passed here reaches native code as a function pointer that can be called
        /// later. The caller must keep a reference to it for as long as it is registered, or the
        /// garbage collector can reclaim it and the next callback fails.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_ExceptionCallBack(int nMessage, IntPtr hWnd, NetExceptionCallBack exceptionCB, IntPtr pUser);

        /// <summary>
        /// An extern bool return marshals by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_Initate();

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_Clear();

        /// <summary>
        /// No CharSet is set, so the strings go to native code as ANSI. Both structs are passed by
        /// reference, so the caller supplies them and the native side can write back into them.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_Login(string NVRIP, int NVRPort, string UserName, string Password, ref USER_PRIVILEGE pUserPrivilege, ref NVR_SYS_INFO pDeviceInfo);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_Logout(int UserID);

        /// <summary>
        /// The int returned is what NS_NET_SearchNextFile and NS_NET_SearchFileClose take as
        /// FileHandle.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_SearchFile(int UserID, ref SEARCH_COND pSearchCond);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_SearchNextFile(int FileHandle, ref FILE_INFO Fileinfo);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_SearchFileClose(int FileHandle);

        /// <summary>
        /// VideoDataCallBack follows the same lifetime rule as the exception callback: keep it
        /// referenced while playback can still deliver data.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_PlayBackStartByName(int UserID, ref FILE_INFO pFileInfo, int offset, DataPlayCallBack VideoDataCallBack, IntPtr hWnd, IntPtr pUser);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_PlayBackStop(int PlayHandle);

        /// <summary>
        /// savedFileName is marshaled as ANSI, so a path with characters outside the system code
        /// page may not reach the library intact.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_DownloadStart(int userID, ref FILE_INFO pFileInfo, DataPlayCallBack downloadDataCallBack, string savedFileName, IntPtr pUser);

        /// <summary>
        /// pOutValue is an out int, so the runtime passes a pointer to a 4-byte slot that the
        /// native call writes.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_DownloadCtrl(int PlayHandle, int CtrlCode, int inValue, out int pOutValue);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_DownloadStop(int DownloadHandle);

        /// <summary>
        /// A callback delegate is passed here too and must stay referenced while transponded data
        /// can arrive.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_VideoTranspondStart(int UserID, DataPlayCallBack videoTranCallBack, ref TRANSPOND_INFO pTranInfo, IntPtr hWnd, IntPtr pUser);

        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_VideoTranspondStop(int tranHandle);

        /// <summary>
        /// Percent is an int, so the position can only be set in whole percentages.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool NS_NET_SetPlayBackPos(int PlayHandle, int Percent);

        /// <summary>
        /// Returns the library's own error code, which is compared against SDK_ErrorCode.
        /// Marshal.GetLastWin32Error does not apply, because no import here sets SetLastError.
        /// </summary>
        [DllImport(MZMSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int NS_NET_GetLastErr();

    }
}
