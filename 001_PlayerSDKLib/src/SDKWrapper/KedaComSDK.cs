using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// Managed declarations of the KedaCom platform SDK (Kdm_* functions) as KedaComPlayer calls
    /// them. Every function takes the SDK instance from Kdm_CreateMcuSdk; the uint results are 1 for
    /// success and 0 for failure with the reason in errorCode, except the Kdm_Start*/Kdm_Create*
    /// functions, which return an id and leave errorCode at 0 on success.
    /// </summary>
    internal class KedaComSDK
    {
        /// <summary>
        /// Relative path, resolved from the process's search path like the other vendor libraries.
        /// </summary>
        private const string KedaComSDKDLL = @"SDK\KedaCom\KDNetSDK.dll";

        #region delegate

        /// <summary>
        /// Device status change (online, alarm, ...) of a device of the platform.
        /// </summary>
        public delegate int cbFreshDevStatusD(IDs id, ref DeviceStatus1 status, uint userData);

        #endregion

        #region SDK

        [DllImport(KedaComSDKDLL)]
        public static extern IntPtr Kdm_CreateMcuSdk();

        [DllImport(KedaComSDKDLL)]
        public static extern void Kdm_DestroyMcuSdk(IntPtr pMcuHandle);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_Init(IntPtr pMcuHandle);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SetDevStatusCallback(IntPtr pMcuHandle, cbFreshDevStatusD cb, uint dwUserData);

        /// <summary>
        /// url is the platform address, "ip" or "ip:port"; osType names the client's system.
        /// </summary>
        [DllImport(KedaComSDKDLL, CharSet = CharSet.Ansi)]
        public static extern uint Kdm_Login(IntPtr pMcuHandle, string userName, string password, string url, string osType, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_Logout(IntPtr pMcuHandle, ref uint errorCode);

        #endregion

        #region 实时浏览

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SetStreamPattern(IntPtr pMcuHandle, EStreamFlowPattern pattern, ref uint errorCode);

        /// <summary>
        /// Returns the play id.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StartRealPlay(IntPtr pMcuHandle, DEVCHN devChn, SPARAM param, CB_SDKMEDIA cbMedia, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StopRealPlay(IntPtr pMcuHandle, uint dwPlayID, ref uint errorCode);

        /// <summary>
        /// fileName: zero-terminated UTF-8 path; picType: an EPictureType.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SaveSnapshot(IntPtr pMcuHandle, uint dwPlayID, byte[] fileName, uint picType);

        [DllImport(KedaComSDKDLL)]
        public static extern bool Kdm_SetAudioEnable(IntPtr pMcuHandle, uint dwPlayID);

        [DllImport(KedaComSDKDLL)]
        public static extern bool Kdm_SetAudioDisable(IntPtr pMcuHandle, uint dwPlayID);

        #endregion

        #region 设备控制

        /// <summary>
        /// dwCommand: a PTZCommand; dwSpeed 1..7 for a start; bStop 1 ends the movement.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_PtzControl(IntPtr pMcuHandle, DEVCHN devChn, uint dwCommand, uint dwSpeed, uint bStop, ref uint errorCode);

        /// <summary>
        /// dwCommand: a PresetCommand.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_PtzPreset(IntPtr pMcuHandle, DEVCHN devChn, uint dwCommand, uint dwPresetIndex, ref uint errorCode);

        /// <summary>
        /// dwTime: local time in the form of DateTimeConvetToMktime.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SetDeviceTime(IntPtr pMcuHandle, IDs deviceID, uint dwTime, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SetChannelName(IntPtr pMcuHandle, DEVCHN devChn, byte[] name, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_SetVideoEffect(IntPtr pMcuHandle, DEVCHN devChn, int bright, int contrast, int saturation, int hue, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_GetVideoEffect(IntPtr pMcuHandle, DEVCHN devChn, ref int bright, ref int contrast, ref int saturation, ref int hue, ref uint errorCode);

        #endregion

        #region 录像

        /// <summary>
        /// Returns the id of a record task of the channel, for the calls below.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_CreateRecordTask(IntPtr pMcuHandle, DEVCHN devChn, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_PreLoadRecord(IntPtr pMcuHandle, uint dwTaskID, TPeriod period, eRecordType recordType, ref uint errorCode);

        /// <summary>
        /// The first recording of the task that starts at dwStartTime or later.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_GetRecordNext(IntPtr pMcuHandle, uint dwTaskID, uint dwStartTime, ref TRecordInfo recordInfo, ref uint errorCode);

        /// <summary>
        /// Plays the task's recording at dwStartTime (to param.m_endTime if that is set). Returns the
        /// play id.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StartRecordPlay(IntPtr pMcuHandle, uint dwTaskID, uint dwStartTime, SPARAM param, CB_SDKMEDIA cbMedia, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StopRecordPlay(IntPtr pMcuHandle, uint dwPlayID, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_RecordPlayCtrl(IntPtr pMcuHandle, TREPCTLINFO ctrlInfo, ref uint errorCode);

        /// <summary>
        /// The time the record play shows now, in the form of DateTimeConvetToMktime.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_GetRecordPlayTime(IntPtr pMcuHandle, uint dwPlayID, ref uint dwTime, ref uint errorCode);

        /// <summary>
        /// Saves the task's recordings from param.m_dwDownloadStartTime to m_dwDownloadEndTime into
        /// fileName (zero-terminated UTF-8 path). Returns the download id.
        /// </summary>
        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StartRecordDownload(IntPtr pMcuHandle, uint dwTaskID, SPARAM param, byte[] fileName, ref uint errorCode);

        [DllImport(KedaComSDKDLL)]
        public static extern uint Kdm_StopRecordDownload(IntPtr pMcuHandle, uint dwDownloadID, ref uint errorCode);

        #endregion

        #region 时间转换

        /// <summary>
        /// Local time to the SDK's time (seconds since 1970-01-01 UTC, as C mktime gives).
        /// </summary>
        public static uint DateTimeConvetToMktime(DateTime time)
        {
            return (uint)new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        public static DateTime MktimeConvetToDateTime(uint time)
        {
            return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
        }

        #endregion
    }
}
