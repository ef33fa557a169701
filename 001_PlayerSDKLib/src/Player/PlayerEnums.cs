/*
 * Enumerations shared by the player classes: camera and device kinds, a device message kind, the
 * player brand, preset and PTZ commands and the sound mode. When a player passes a value on, as
 * TiandyPlayer does by casting PTZCommand and PresetCommand to int, the number itself is what goes
 * out, so members must keep their values.
 */
namespace PlayerSDKLib.Player
{
    /// <summary>
    /// 摄像机类型
    /// </summary>
    public enum CameraType
    {
        普通监控摄像机 = 0,
        球机 = 1,
        球机带广播 = 2
    }

    /// <summary>
    /// 设备消息类型
    /// </summary>
    public enum DeviceMessageType
    {
        None = 0,
        可视对讲按钮按下报警 = 1
    }

    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DeviceType
    {
        NVR = 0,
        IP可视对讲报警主机 = 1,
        球机带广播 = 2
    }

    /// <summary>
    /// 播放器品牌
    /// </summary>
    public enum PlayerBrand
    {
        /// <summary>
        /// None is -1 so it stays outside the zero-based brand numbers.
        /// </summary>
        None = -1,
        HaiKang = 0,
        DaHua = 1,
        MZM = 2,
        GT = 3,
        SAMSUNG = 4,
        ShenGuang = 5,
        HengShi = 6,
        Tiandy = 7,
        KedaCom = 8,
        Howell = 9,
        DaHuaDss = 10
    }

    /// <summary>
    /// 预置点命令
    /// </summary>
    public enum PresetCommand
    {
        SetPreset = 0,
        GotoPreset = 1
    }

    /// <summary>
    /// 声音模式
    /// </summary>
    public enum SoundMode
    {
        Single = 1,
        Share = 2
    }
    /// <summary>
    /// 云台命令
    /// </summary>
    public enum PTZCommand
    {
        Left = 0,
        LeftUp = 1,
        Up = 2,
        RightUp = 3,
        Right = 4,
        RightDown = 5,
        Down = 6,
        LeftDown = 7,
        ZoomIn = 8,
        ZoomOut = 9,
        IrisOpen = 10,
        IrisClose = 11,
        FocusFar = 12,
        FocusNear = 13
    }
}
