/*
 * Reports whether the physical console session is locked by calling Windows session APIs through
 * P/Invoke. IsLock asks Kernel32 for the console session id and queries that session's extended
 * information from Wtsapi32. It then copies the returned buffer into managed structs, frees it,
 * and reads the session flags. The enums and structs mirror the native layouts so the marshaller
 * can read that buffer. LockStatus starts false; IsLock never updates it and only returns it when
 * the query fails.
 */
using System;
using System.Runtime.InteropServices;

namespace MelsaVia.Business
{
    public class Screen
    {
        /// <summary>
        /// Members take implicit values 0, 1, 2 in declaration order, which must match the native
        /// numbering; inserting or reordering members changes the class number sent to
        /// WTSQuerySessionInformationW.
        /// </summary>
        public enum WTS_INFO_CLASS
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo,
            WTSSessionInfoEx,
            WTSConfigInfo,
            WTSValidationInfo,
            WTSSessionAddressV4,
            WTSIsRemoteSession
        }
        /// <summary>
        /// The same implicit numbering applies here: SessionState is read straight from native
        /// memory, so each member's position decides which state it names.
        /// </summary>
        public enum WTS_CONNECTSTATE_CLASS
        {
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }

        // https://learn.microsoft.com/en-us/windows/win32/api/winternl/ns-winternl-large_integer-r1

        [StructLayout(LayoutKind.Explicit)]
        public struct LARGE_INTEGER
        {
            /// <summary>
            /// LowPart and HighPart share the eight bytes of QuadPart, giving the 64-bit layout
            /// that keeps the offsets of the structs embedding it correct.
            /// </summary>
            [FieldOffset(0)]
            UInt32 LowPart;
            [FieldOffset(4)]
            Int32 HighPart;
            [FieldOffset(0)]
            Int64 QuadPart;
        }


        // https://learn.microsoft.com/en-us/windows/win32/api/wtsapi32/ns-wtsapi32-wtsinfoex_level1_w
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WTSINFOEX_LEVEL1_W
        {
            public Int32 SessionId;
            public WTS_CONNECTSTATE_CLASS SessionState;
            public Int32 SessionFlags;
            /// <summary>
            /// ByValTStr with SizeConst makes each string an inline fixed-length UTF-16 buffer;
            /// these lengths set the offset of every later field, so they must match the native
            /// struct exactly.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string WinStationName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string UserName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string DomainName;
            public LARGE_INTEGER LogonTime;
            public LARGE_INTEGER ConnectTime;
            public LARGE_INTEGER DisconnectTime;
            public LARGE_INTEGER LastInputTime;
            public LARGE_INTEGER CurrentTime;
            public UInt32 IncomingBytes;
            public UInt32 OutgoingBytes;
            public UInt32 IncomingFrames;
            public UInt32 OutgoingFrames;
            public UInt32 IncomingCompressedBytes;
            public UInt32 OutgoingCompressedBytes;
        }

        // https://learn.microsoft.com/en-us/windows/win32/api/wtsapi32/ns-wtsapi32-wtsinfoexw
        public struct WTSINFOEXW
        {
            /// <summary>
            /// Level says which union member Data holds; IsLock reads the level-1 data only after
            /// checking that Level is 1.
            /// </summary>
            public Int32 Level;
            public WTSINFOEX_LEVEL_W Data;
        }

        // https://learn.microsoft.com/en-us/windows/win32/api/wtsapi32/ns-wtsapi32-wtsinfoex_level_w
        public struct WTSINFOEX_LEVEL_W
        {
            public  WTSINFOEX_LEVEL1_W WTSInfoExLevel1;
        }


        /// <summary>
        /// Passing IntPtr.Zero as hServer queries the local server; on success the system allocates
        /// ppBuffer, which must later be released with WTSFreeMemory.
        /// </summary>
        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode)]
        public static extern bool WTSQuerySessionInformationW(IntPtr hServer, UInt32 SessionId, WTS_INFO_CLASS WTSInfoClass, ref IntPtr ppBuffer, ref UInt32 pBytesReturned);
        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode)]
        public static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 WTSGetActiveConsoleSessionId();
       


        public Screen()
        {
            LockStatus = false;
        }
        public Boolean LockStatus { get; set; }

        public Boolean IsLock()
        {
            // kernel32::WTSGetActiveConsoleSessionId 
            // https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-wtsgetactiveconsolesessionid
            // Retrieves the session identifier of the console session. The console session is the session that is currently attached to the physical console.
            UInt32 SessionId = WTSGetActiveConsoleSessionId();
            UInt32 BytesReturned = 0;
            Int32 SessionFlags = 0;
            IntPtr SessionInfoPtr = IntPtr.Zero;

            // wtsapi32::WTSQuerySessionInformation
            // https://learn.microsoft.com/en-us/windows/win32/api/wtsapi32/nf-wtsapi32-wtsquerysessioninformationw
            // Retrieves session information for the specified session on the specified terminal server. It can be used to query session information on local and remote terminal servers.
            // A failed query (for example no console session during a session switch) gives no
            // buffer; the last known state is reported, so nothing changes.
            if (!WTSQuerySessionInformationW(IntPtr.Zero, SessionId, WTS_INFO_CLASS.WTSSessionInfoEx, ref SessionInfoPtr, ref BytesReturned))
            {
                return LockStatus;
            }
            // Copies the native buffer into a managed struct first, because the buffer is freed on
            // the next line and cannot be read afterwards.
            WTSINFOEXW sd = (WTSINFOEXW)Marshal.PtrToStructure(SessionInfoPtr, typeof(WTSINFOEXW));
            WTSFreeMemory(SessionInfoPtr);
            if (sd.Level == 1)
            {
                SessionFlags = sd.Data.WTSInfoExLevel1.SessionFlags;
            }
            // Wtsapi32.dll 封装系统函数
            // Kernel32 console 控制台
            if (SessionFlags == 0) 
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
