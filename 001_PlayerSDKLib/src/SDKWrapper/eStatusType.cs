/*
 * Codes for device online, alarm, parameter-change and GPS events, where an unset value reads as
 * emDevOnline.
 */
namespace PlayerSDKLib.SDKWrapper
{
    public enum eStatusType
    {
        emDevOnline = 0,        /*设备在线*/
        emDevAlarm = 1,        /*设备报警*/
        emDevConfig = 2,       /*设备修改参数*/
        emDevGpsInfo = 3,        //设备GPS信息//发送的信息参考结构TGpsInfo
    }
}
