/*
 * Selects recorded or live playback, with -1 as the invalid choice, so default(ePlayVideoType) is
 * recorded.
 */
namespace PlayerSDKLib.SDKWrapper
{
    public enum ePlayVideoType
    {
        emInvailedVideoPlay = -1,
        emRecordVideoPlay = 0,    //播放录像
        emRealVideoPlay = 1,  //播放实况
    }
}
