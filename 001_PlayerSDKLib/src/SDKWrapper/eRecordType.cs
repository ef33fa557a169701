/*
 * Tells platform recordings from device-local ones, and the zero value is invalid, so an unset
 * value reads as emInvailedRecord.
 */
namespace PlayerSDKLib.SDKWrapper
{
    public enum eRecordType
    {
        emInvailedRecord = 0,         /*!<无效录像*/
        emPlatFormRecord = 1,         /*!<平台录像 */
        emIpcRecord = 2               /*!<设备本地录像（包括中心录像）*/
    }
}
