/*
 * Binds two native libraries used as a pair: the network one logs in to a recorder, finds and
 * downloads recordings, opens live streams and reads or writes device settings, and the player one
 * decodes and shows that data or a local file. A login yields an int user handle that most HW_NET_
 * calls take; stream, search and download calls return their own int handles, each ended by the
 * matching close or stop call. The header read with HW_NET_GetVideoHead or
 * HW_NET_SET_GetDownloadHead opens a hwplay handle, and each buffer the stream callback receives
 * fits hwplay_input_data's pointer and length. Settings travel as fixed-size structs passed by
 * ref, so native writes come back in the caller's struct.
 */
using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// Managed declarations for the SX801 recorder: the network library (HW_NET_*) and the player
    /// library (hwplay_*), their callback, enums and marshalled structs. Every layout here must match
    /// the native libraries exactly.
    /// </summary>
    public class HowellSDK
    {
        /// <summary>
        /// Relative paths, resolved from the process's search path like the other vendor libraries.
        /// </summary>
        private const string HowellNETSDKDLL = @"SDK\Howell\HWNetSDK.dll";
        /// <summary>
        /// The player library is a separate DLL. hwplay_open_local_file needs only a file name, so
        /// local files play without any HW_NET_ login.
        /// </summary>
        private const string HowellPLAYSDKDLL = @"SDK\Howell\HWPlay.dll";

        /// <summary>
        /// Size of the data buffers of KXMemInfo and KXSettingInfo; a chunk never exceeds it.
        /// </summary>
        public const int KX_MEM_MAX_LEN = 20 * 1024;

        #region enum

        /// <summary>
        /// Arrives as the callback's frameType. The marshaller hands over the raw native int, so a
        /// code not listed here still comes through as an unnamed value, and a switch over it needs
        /// a default branch.
        /// </summary>
        public enum FrameType
        {
            VideoHead = 0,
            Video = 1,
            Audio = 2
        }

        /// <summary>
        /// Passed by value as a 4-byte int to HW_NET_OpenVideoEx2. Main must stay 0 and Sub 1,
        /// because reordering the members would change the stream that is requested.
        /// </summary>
        public enum NetworkStreamType
        {
            Main = 0,
            Sub = 1
        }

        /// <summary>
        /// Also sent to HW_NET_OpenVideoEx2 as a plain int, so TCP must stay 0 and UDP 1.
        /// </summary>
        public enum SocketFamily
        {
            TCP = 0,
            UDP = 1
        }

        /// <summary>
        /// Steps of a configuration transfer (HW_NET_KX_Setting).
        /// </summary>
        public enum DT_Status_E
        {
            /// <summary>
            /// These are the numbers the native side reads and writes in KXSettingInfo.nstatus, so
            /// the members must keep their values 0 to 7.
            /// </summary>
            STATUS_REQUEST = 0,
            STATUS_READY = 1,
            STATUS_PROCESS = 2,
            STATUS_TURN = 3,
            STATUS_GETDATA = 4,
            STATUS_DONE = 5,
            STATUS_OK = 6,
            STATUS_ABORT = 7
        }

        #endregion

        #region delegate

        /// <summary>
        /// Live and download stream data; buffer is only valid during the call.
        /// </summary>
        public delegate void LiveStreamCallbackDelegate(int handle, IntPtr buffer, int bufferLength, FrameType frameType, int userToken);

        #endregion

        #region struct

        /// <summary>
        /// Mirrors the Win32 SYSTEMTIME: eight ushorts, 16 bytes, no padding. wDayOfWeek sits
        /// between wMonth and wDay, so filling the struct by position puts the day in the wrong
        /// field; set the fields by name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// FindFile takes one of these as the search input, and each hit of FindNextFile is written
        /// back into one. A found record can go as it is to HW_NET_SET_DownloadFileEx. Size: 4
        /// (slot) + 16 + 16 + 4 (type) = 40 bytes; SYSTEMTIME needs only 2-byte alignment, so no
        /// padding follows slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct tRecFile
        {
            public int slot;
            public SYSTEMTIME beg;
            public SYSTEMTIME end;
            public int type;
        }

        /// <summary>
        /// Totals 128 + 4 + 1024 + 4 = 1160 bytes. ByValTStr keeps room for a terminator, so cmd
        /// holds at most 127 characters and str at most 1023. Longer strings are cut to fit without
        /// an error.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct KXCmdInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string cmd;
            public int cmdlen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string str;
            public int strlen;
        }

        /// <summary>
        /// The form of KXCmdInfo used with 32-bit recorders; same layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct KXCmdInfo1
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string cmd;
            public int cmdlen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string str;
            public int strlen;
        }

        /// <summary>
        /// Totals 4 + 20480 + 4 = 20488 bytes. When the struct is sent, str must be an array of
        /// KX_MEM_MAX_LEN bytes, because a shorter embedded ByValArray makes marshalling throw. The
        /// whole buffer is copied both ways on every ref call, however few bytes it uses.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KXMemInfo
        {
            public int noffset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = KX_MEM_MAX_LEN)]
            public byte[] str;
            public int strlen;
        }

        /// <summary>
        /// The fixed part is the 128-byte cmd plus six 4-byte ints, 152 bytes. After it come the
        /// 20480-byte databuf and the 64-byte uuidstr, 20696 bytes in all. nstatus marshals as a
        /// 4-byte int because DT_Status_E keeps the default int underlying type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct KXSettingInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string cmd;
            public int cmdlen;
            public int bdirect;
            public DT_Status_E nstatus;
            public int datalen;
            public int noffset;
            public int strlen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = KX_MEM_MAX_LEN)]
            public byte[] databuf;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string uuidstr;
        }

        /// <summary>
        /// A single 64-byte ANSI field, so a zone string can be at most 63 characters long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct KXTimeZone
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string tz;
        }

        /// <summary>
        /// GB28181 access settings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct TGBInfo
        {
            /// <summary>
            /// Fields total 212 bytes. Ints and 32-byte strings alternate with no padding, because
            /// each string length is a multiple of 4: port sits at offset 100 and reserved at 208.
            /// Each text field holds at most 31 characters.
            /// </summary>
            public int enable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string server_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string server_domain;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string server_ip;
            public int server_port;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string device_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string password;
            public int expires;
            public int heartbeat;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string channel_id;
            public int reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct TonvifInfo
        {
            /// <summary>
            /// 68 bytes in all: an int flag, then two 32-byte texts of at most 31 characters each.
            /// </summary>
            public int Enable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Password;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct _kx_tAppPorts
        {
            /// <summary>
            /// Holds only ints, so the struct is blittable: the marshaller pins the caller's struct
            /// and the native side writes straight into it.
            /// </summary>
            public int onvif_svr_port;
            public int rstp_svr_port;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct _kx_tLogin
        {
            /// <summary>
            /// HW_NET_LoginEx takes this in place of the separate name and password of
            /// HW_NET_Login. If HW_NET_Get_Activation returns 0, setting ntype to 1 lets this same
            /// call set up the device. Name and password are cut to 31 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string logName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string logPassword;
            /// <summary>
            /// 0: log in; 1: activate a new device with this user and password.
            /// </summary>
            public int ntype;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct _kx_tUser
        {
            /// <summary>
            /// 96 bytes: three 32-byte texts, each limited to 31 characters. It is passed to
            /// HW_NET_CHANGE_PWD by ref.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string logName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string logPassword;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string logNewPwd;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct encode_video_t
        {
            /// <summary>
            /// HW_NET_SET_GetEncode fills this struct, h264_t and encode_audio_t together for one
            /// slot and stream, and SetEncode takes the same three back.
            /// </summary>
            public int width;
            public int height;
            public int framerate;
            public int bitrate;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct h264_t
        {
            public int profile;
            public int gop;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct encode_audio_t
        {
            public int samplerate;
            public int channels;
            public int bits;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct frame_info
        {
            public int frame_type;
            public int frame_num;
            public int frame_len;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct kx_tRecordState
        {
            public int slot;
            public int state;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct net_td_t
        {
            public int ftp_port;
            public int http_port;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ntp_info_t
        {
            /// <summary>
            /// 76 bytes: an int flag, a 64-byte server text of at most 63 characters, then port and
            /// cycletime as unsigned 32-bit values.
            /// </summary>
            public int benable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string svrip;
            public uint port;
            public uint cycletime;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tAutoFocus1
        {
            public int slot;
            public int mode;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct tDevConfig
        {
            public int slot_count;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string reserve;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tEncodeInfo
        {
            public int encodetype;
            public int resolution0;
            public int resolution1;
            public int resolution2;
            public int framerate;
            public int bitratectrl;
            public int qualitylev;
            public int intervaliframe;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct tNetworkSetInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDvrIp;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDvrMaskIp;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string gateway;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sMultiCastIP;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string dns;
            public int port;
            public int is_dhcp;
            public int need_reboot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] byMACAddr;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct tOsdChannel
        {
            /// <summary>
            /// name is at most 31 ANSI characters. Characters that the system code page cannot
            /// represent are replaced during conversion.
            /// </summary>
            public int slot;
            public int enable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string name;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tOsdDate
        {
            public int slot;
            public int enable;
            public int format;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tStreamType
        {
            public int slot;
            public int type;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tSubChannelSet
        {
            public int video_standard;
            public int resolution;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tVideoQuality
        {
            public int slot;
            public int quality;
        }

        /// <summary>
        /// Matches the Win32 RECT: four ints in left, top, right, bottom order, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct tagRECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion

        #region HW_NET

        /// <summary>
        /// Every bool-returning import in this class gets a 4-byte Win32 BOOL that the default
        /// marshalling turns into bool.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_Init(int nPort);

        /// <summary>
        /// The int it returns is the lUserID that HW_NET_Logout and the SET_, KX_ and PLAY_ calls
        /// below take.
        /// </summary>
        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern int HW_NET_Login(string sIP, int port, string userName, string password);

        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern int HW_NET_LoginEx(string sIP, int port, ref _kx_tLogin plogin);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_Logout(int lUserID);

        [DllImport(HowellNETSDKDLL)]
        public static extern int HW_NET_GetLastError();

        /// <summary>
        /// 0: new device without a password, 1: activated, -1: error.
        /// </summary>
        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern int HW_NET_Get_Activation(string sIP, int port);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_CHANGE_PWD(int lUserID, ref _kx_tUser pUser);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_Reboot(int lUserID);

        /// <summary>
        /// The returned handle goes to HW_NET_GetVideoHead and HW_NET_CloseVideo. The delegate
        /// passed as callback must stay referenced in managed code until the stream is closed. The
        /// function pointer the native side holds is valid only while that delegate is alive, so if
        /// the garbage collector frees it, the next native call into it fails.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern int HW_NET_OpenVideoEx2(int lUserID, int slot, NetworkStreamType streamType, SocketFamily family, LiveStreamCallbackDelegate callback, int userToken);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_CloseVideo(int lVideoHandle);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_CloseSound(int lHandle);

        /// <summary>
        /// The int[] form gives the header in the type that hwplay_open_stream takes, so it passes
        /// across without conversion. int and byte arrays are blittable, so the marshaller pins
        /// them and the native side fills them in place. head_len comes back through ref.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_GetVideoHead(int lVideoHandle, int[] head, int len, ref int head_len);

        /// <summary>
        /// Binds the same native entry point as the int[] form. Only the managed array type
        /// differs, for callers that want the header as raw bytes.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_GetVideoHead(int lVideoHandle, byte[] head, int len, ref int head_len);

        /// <summary>
        /// Returns a find handle. The caller then calls FindNextFile in a loop: it reads recFile
        /// after each found result, calls again while the search is still running, and stops on the
        /// no-file or end codes. FindFileClose ends the handle.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern int HW_NET_PLAY_FindFile(int lUserID, ref tRecFile recFile);

        /// <summary>
        /// 1000: a file was found into recFile, 1001/1003: no file, 1002: still searching, 1004: the
        /// search is over.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern int HW_NET_PLAY_FindNextFile(int lFindHandle, ref tRecFile recFile);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_PLAY_FindFileClose(int lFindHandle);

        /// <summary>
        /// Takes a tRecFile as found by the search and delivers that file's data through callback,
        /// the same way a live stream is delivered. The returned handle is what GetDownloadHead,
        /// StartDownloadCapture and StopDownload take. The delegate must stay referenced for the
        /// whole download, for the same reason as with HW_NET_OpenVideoEx2.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern int HW_NET_SET_DownloadFileEx(int lUserID, ref tRecFile recFile, LiveStreamCallbackDelegate callback, int userToken);

        /// <summary>
        /// As with the live header, the int[] output feeds hwplay_open_stream directly.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetDownloadHead(int lDownloadHandle, int[] head, int len, ref int head_len);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_StartDownloadCapture(int lDownloadHandle);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_StopDownload(int lDownloadHandle);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_ForceIFrame(int lUserID, int slot);

        /// <summary>
        /// Both overloads bind the same native entry point, and C# picks one by the struct type.
        /// Because KXCmdInfo and KXCmdInfo1 have the same layout, the native side receives the same
        /// 1160 bytes either way.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_KX_Command(int lUserID, ref KXCmdInfo info);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_KX_Command(int lUserID, ref KXCmdInfo1 info);

        /// <summary>
        /// Each call copies the full 20488-byte struct in and back out, whatever strlen says.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_KX_Memdata(int lUserID, ref KXMemInfo info);

        /// <summary>
        /// The struct is copied in and back out, so the nstatus value the native side writes can be
        /// read after the call returns.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_KX_Setting(int lUserID, ref KXSettingInfo info);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_KX_GetRecordState(int lUserID, ref kx_tRecordState pRS);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetOnvif(int lUserID, ref TonvifInfo onvifInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetOnvif(int lUserID, ref TonvifInfo onvifInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetTimeZone(int lUserID, ref KXTimeZone tz);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetTimeZone(int lUserID, ref KXTimeZone tz);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetGB(int lUserID, ref TGBInfo gbInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetGB(int lUserID, ref TGBInfo gbInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetTd(int lUserID, ref net_td_t td);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetDvrVersion(int lUserID, ref int pVersion);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetOsdDate(int lUserID, ref tOsdDate pOsdDate);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetOsdDate(int lUserID, ref tOsdDate pOsdDate);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetChannelName(int lUserID, ref tOsdChannel pOsdChannel);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetChannelName(int lUserID, ref tOsdChannel pOsdChannel);

        /// <summary>
        /// SYSTEMTIME is blittable, so the caller's struct is pinned and filled directly.
        /// </summary>
        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetSystime(int lUserID, ref SYSTEMTIME sysTime);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetSystime(int lUserID, ref SYSTEMTIME sysTime);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetNetworkSetting(int lUserID, ref tNetworkSetInfo networkSetInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetNetworkSetting(int lUserID, ref tNetworkSetInfo networkSetInfo);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_StartRecord(int lUserID, int slot);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_StopRecord(int lUserID, int slot);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_IPCAM_AutoFocusStart(int lUserID, ref tAutoFocus1 pAutoFocus);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetStreamType(int lUserID, ref tStreamType pStreamType);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetStreamType(int lUserID, ref tStreamType pStreamType);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetVideoQuality(int lUserID, ref tVideoQuality pVideoQuality);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetVideoQuality(int lUserID, ref tVideoQuality pVideoQuality);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetSubChannelSet(int lUserID, ref tSubChannelSet pSubChannelSet);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetSubChannelSet(int lUserID, ref tSubChannelSet pSubChannelSet);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetSSubChannelSet(int lUserID, ref tSubChannelSet pSubChannelSet);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetSSubChannelSet(int lUserID, ref tSubChannelSet pSubChannelSet);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetDevConfig(int lUserID, ref tDevConfig pDevConfig);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_UpgradeRequest(int lUserID, ref int ready);

        /// <summary>
        /// fileName crosses as an ANSI string, so a path with characters outside the system code
        /// page does not reach the native side unchanged.
        /// </summary>
        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern bool HW_NET_SET_SendUpgradeFile(int lUserID, string fileName);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_StopSendUpgFile(int lUserID);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetUpgradeState(int lUserID, ref int upgrade_state);

        /// <summary>
        /// With CharSet.Ansi, each char in audio_arg crosses as a single byte.
        /// </summary>
        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern bool HW_NET_SET_GetEncode(int lUserID, int slot, int stream, ref encode_video_t encode_video, ref h264_t video_arg, ref encode_audio_t encode_audio, char[] audio_arg);

        [DllImport(HowellNETSDKDLL, CharSet = CharSet.Ansi)]
        public static extern bool HW_NET_SET_SetEncode(int lUserID, int slot, int stream, ref encode_video_t encode_video, ref h264_t video_arg, ref encode_audio_t encode_audio, char[] audio_arg);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetEncodeInfo(int lUserID, ref tEncodeInfo encode);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetEncodeInfo(int lUserID, ref tEncodeInfo encode);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetNTPInfo(int lUserID, ref ntp_info_t info);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetNTPInfo(int lUserID, ref ntp_info_t info);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_GetAppPorts(int lUserID, ref _kx_tAppPorts ports);

        [DllImport(HowellNETSDKDLL)]
        public static extern bool HW_NET_SET_SetAppPorts(int lUserID, ref _kx_tAppPorts ports);

        #endregion

        #region hwplay

        /// <summary>
        /// head is the header read with HW_NET_GetVideoHead or HW_NET_SET_GetDownloadHead; mode 0 is
        /// a live stream, 1 a file stream.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern int hwplay_open_stream(int[] head, int len, int bufferSize, int mode);

        /// <summary>
        /// The returned int handle is what hwplay_play and the other hwplay_ calls take, just like
        /// a handle from hwplay_open_stream.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL, CharSet = CharSet.Ansi)]
        public static extern int hwplay_open_local_file(string filename);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_play(int handle, IntPtr hWnd);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_stop(int handle);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_pause(int handle, bool pause);

        /// <summary>
        /// buffer and len fit the callback's buffer and bufferLength as they stand. That buffer is
        /// valid only during the callback, so this call has to be made inside it, or the bytes
        /// copied out first.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_input_data(int handle, IntPtr buffer, int len);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_start_color_adjust(int handle);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_set_color_value(int handle, int brightness, int contrast, int saturation, int hue);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_color_value(int handle, ref int brightness, ref int contrast, ref int saturation, ref int hue);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_step_froward(int handle);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_step_back(int handle);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_set_speed(int handle, float speed);

        /// <summary>
        /// Position in percent of the file.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_pos(int handle, ref int pos);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_set_pos(int handle, int pos);

        /// <summary>
        /// Both totals and played time are milliseconds in a signed int, which covers at most
        /// 2,147,483,647 ms, about 24.8 days.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_total_msec(int handle, ref int totalmsec);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_played_msec(int handle, ref int msec);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_current_frame(int handle, ref int frame_num);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_total_frame(int handle, ref int frame_num);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_set_frame(int handle, int frame_num);

        /// <summary>
        /// Fills the same SYSTEMTIME layout that the network calls use, so its fields need no
        /// conversion.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_osd(int handle, ref SYSTEMTIME sys);

        [DllImport(HowellPLAYSDKDLL, CharSet = CharSet.Ansi)]
        public static extern bool hwplay_save_to_jpg(int handle, string jpg_path, int quality);

        [DllImport(HowellPLAYSDKDLL, CharSet = CharSet.Ansi)]
        public static extern bool hwplay_set_scale(int handle, string scale);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_set_file_end_msg(int handle, IntPtr hWnd, uint msg);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_video_size(int handle, ref int width, ref int height);

        /// <summary>
        /// benable is explicitly a 4-byte BOOL, the same as the default for bool parameters. dst
        /// and src are each a 16-byte tagRECT passed by pointer.
        /// </summary>
        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_zoom_rect(int handle, [MarshalAs(UnmanagedType.Bool)] bool benable, ref tagRECT dst, ref tagRECT src);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_is_idx_end(int handle);

        [DllImport(HowellPLAYSDKDLL)]
        public static extern bool hwplay_get_frame_info(int handle, int mode, int value, ref frame_info fr);

        #endregion
    }
}
