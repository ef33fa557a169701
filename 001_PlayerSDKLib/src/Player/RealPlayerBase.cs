using System;
using System.Collections.Generic;

namespace PlayerSDKLib.Player
{
    /// <summary>
    /// 播放器抽象类，用于写视频播放的时候实现播放器类型
    /// </summary>
    public abstract class RealPlayerBase : IDisposable
    {

        /// <summary>
        /// Lets derived players raise a logout notice; only derived classes can subscribe.
        /// </summary>
        protected delegate void LogOutHandler();
        protected event LogOutHandler OnLogOut;
        /// <summary>
        /// Holds the last vendor error code, overwritten by each failing call; GetLastError returns
        /// it.
        /// </summary>
        protected int LastErrorCode;
        protected string LastErrorInfo;

        //播放停止事件
        public EventHandler OnPlayStoped;

        //设备消息回调
        public EventHandler<DeviceMessageInfo> OnMessageCallBack;
        /// <summary>
        /// 初始化SDK
        /// </summary>
        /// <returns>成功返回TRUE, 失败返回FALSE</returns>
        public abstract bool InitSDK();

        /// <summary>
        /// 清理SDK, 释放资源
        /// </summary>
        public abstract void CleanSDK();

        /// <summary>
        /// 登录设备
        /// </summary>
        /// <param name="ip">设备IP地址</param>
        /// <param name="port">端口号</param>
        /// <param name="userName">登录用户名</param>
        /// <param name="userPwd">登录密码</param>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool Login(string ip, int port, string userName, string userPwd);

        /// <summary>
        /// 登出设备
        /// </summary>
        public abstract void Logout();

        /// <summary>
        /// 预览视频
        /// </summary>
        /// <param name="playProperty">播放窗口，见说明</param>
        /// <param name="hWnd">播放窗口的句柄，如果不为0，则按照窗口句柄去实施播放，如果为0则alPlayProperty参数有效，按照此参数去播放</param>
        /// <param name="isMainStream">true,主码流，false，副码流</param>
        /// <returns> true：成功 false:失败</returns>
        public abstract bool Play(object playProperty, IntPtr hWnd, bool isMainStream);

        /// <summary>
        /// 停止实时预览
        /// </summary>
        /// <returns></returns>
        public abstract bool Stop();

        /// <summary>
        /// 图片抓拍
        /// </summary>
        /// <param name="fileName">抓拍文件的保存路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool CaptureImage(string fileName);

        /// <summary>
        /// 设备抓图保存为内存
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <param name="fileName">文件名字</param>
        ///  <param name="picBuffer">数据内码</param>
        /// <param name="picSize">数据内码长度</param>
        /// <param name="dataSize">任然数据内码长度</param>
        /// <returns>成功返回true，失败返回false</returns>
        public virtual bool DeviceCaptureImage(object channel, string fileName)
        {
            // Vendors that don't override this report that device capture is not supported.
            return false;
        }

        /// <summary>
        /// Default has no byte capture; dataSize is left as it was.
        /// </summary>
        public virtual bool DeviceCaptureImageByte(object channel, string fileName, byte[] picBuffer, uint picSize, ref uint dataSize)
        {

            return false;
        }

        /// <summary>
        /// 打开声音
        /// </summary>
        /// <returns></returns>
        public abstract bool OpenSound();

        /// <summary>
        /// 关闭声音
        /// </summary>
        /// <returns></returns>
        public abstract bool CloseSound();


        /// <summary>
        /// 云台控制，spead=0（速度范围为1~7），stop=1时，不能空sppeed，否则sdk会报错
        /// 云台控制，speed=0（速度范围为1~7），stop=0时，必须添加速度值
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <param name="command">PTZ命令，见PTZCommand说明</param>
        /// <param name="speed">转动速率，取值范围由NVSSDK定义，该参数适用于转动命令</param>
        /// <param name="isStop">false：起始动作,true: 动作结束</param>
        /// <returns></returns>
        public abstract bool PTZControl(int channel, PTZCommand command, int speed, bool isStop);

        /// <summary>
        /// PTZ预置点操作(置位，清除，调用)
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <param name="preset">Preset命令，见PresetCommand说明</param>
        /// <param name="presetIndex">对应的preset值</param>
        /// <returns></returns>
        public abstract bool PTZPreset(int channel, PresetCommand preset, int presetIndex);
        /// <summary>
        /// 设备时间设置
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns></returns>
        public abstract bool SetDvrTime(DateTime time);

        /// <summary>
        /// 通道名设置
        /// </summary>
        /// <param name="channel">通道好</param>
        /// <param name="channelName">名称</param>
        /// <returns></returns>
        public abstract bool SetChannelName(int channel, string channelName);


        /// <summary>
        /// 通道视频配置（颜色）
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="bright">视频亮度0~255</param>
        /// <param name="contrast">视频对比度0~255</param>
        /// <param name="saturation">视频饱和度0~255</param>
        /// <param name="hue">视频色度0~255</param>
        /// <returns></returns>
        public abstract bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue);


        /// <summary>
        /// 获取预览通道视频配置（颜色）
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="bright">视频亮度0~255</param>
        /// <param name="contrast">视频对比度0~255</param>
        /// <param name="saturation">视频饱和度0~255</param>
        /// <param name="hue">视频色度0~255</param>
        /// <returns></returns>
        public abstract bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue);

        /// <summary>
        /// Starts as Single; only derived players change it.
        /// </summary>
        public SoundMode AudioSoundMode
        {
            get { return audioSoundMode; }
            protected set { audioSoundMode = value; }
        }

        SoundMode audioSoundMode = SoundMode.Single;

        /// <summary>
        /// 声音模式
        /// </summary>
        /// <param name="mode">声音模式</param>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool SetAudioMode(SoundMode mode);


        /// <summary>
        /// 文件查询
        /// </summary>
        /// <param name="playProperty">通道参数</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>返回记录编号,如果调用失败返回null</returns>
        public abstract ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 按文件名进行回放
        /// </summary>
        /// <param name="filePath">文件名</param>
        /// <param name="hWnd">窗口句柄</param>
        /// <returns></returns>
        public abstract bool PlayBackByLocalFile(string filePath, IntPtr hWnd);
        /// <summary>
        /// 回放方式按照时间回放
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="beg"></param>
        /// <param name="end"></param>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public abstract bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd);

        /// <summary>
        /// The key must be one of the strings returned by the most recent QueryFile on the same
        /// instance.
        /// </summary>
        public abstract bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd);

        /// <summary>
        /// 停止录像文件回放
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool StopPlayBack();

        /// <summary>
        /// 暂停录像回放
        /// </summary>
        /// <param name="IsPause">1：暂停 0：继续</param>
        /// <returns></returns>
        public abstract bool PausePlayBack(bool isPause);

        /// <summary>
        /// 按文件名进行下载
        /// </summary>
        /// <param name="recordFileInfoKey">文件名</param>
        /// <param name="fileName">下载文件保存路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool DownloadByRecordFile(string recordFileInfoKey, string fileName);

        /// <summary>
        /// 停止录像文件下载
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool StopDownload();

        /// <summary>
        /// 拖动播放
        /// </summary>
        /// <param name="offsettime"></param>
        /// <param name="offsetbyte"></param>
        /// <returns></returns>
        public abstract bool SeekPlayBack(uint offsettime, uint offsetbyte);

        /// <summary>
        /// 单步播放
        /// </summary>
        /// <param name="IsStop"></param>
        /// <returns></returns>
        public abstract bool StepPlayBack(bool IsStop);


        /// <summary>
        /// 快速播放
        /// </summary>
        /// <returns></returns>
        public abstract bool FastPlayBack();


        /// <summary>
        /// 慢速播放
        /// </summary>
        /// <returns></returns>
        public abstract bool SlowPlayBack();


        /// <summary>
        /// 正常速度播放
        /// </summary>
        /// <returns></returns>
        public abstract bool NormalPlayBack();


        /// <summary>
        /// 实时预览图片抓拍
        /// </summary>
        /// <param name="sPicFileName">抓拍文件存储路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        public abstract bool RealCapturePicture(string sPicFileName);

        /// <summary>
        /// 抓拍后获取文件总时长
        /// </summary>
        /// <returns>文件播放总时长</returns>
        public abstract int GetPlayFileTotalTime();

        /// <summary>
        /// 抓拍后获取文件当前时长
        /// </summary>
        /// <returns>文件播放当前时长</returns>
        public abstract int GetPlayFileCurrentTime();

        /// <summary>
        /// 设置当前播放点
        /// </summary>
        /// <param name="pos">某个时间点</param>
        /// <returns></returns>
        public abstract bool SetPlayFilePos(float pos);

        /// <summary>
        /// 获取当前播放点
        /// </summary>
        /// <returns></returns>
        public abstract int GetPlayFilePos();


        /// <summary>
        /// 获取回放视频的OSD(显示日期、时间)
        /// </summary>
        /// <returns></returns>
        public abstract System.DateTime GetPlayBackOsdTime();

        /// <summary>
        /// 获取或设置登录信息
        /// </summary>
        public LoginModel LoginInfo
        {
            get;
            protected set;
        }

        /// <summary>
        /// 是否已经初始化过 此值用于只初始化一次SDK
        /// </summary>
        public bool IsInited
        {
            // A per-instance flag: each player tracks its own SDK setup even when the native SDK
            // is shared.
            get;
            protected set;
        }

        /// <summary>
        /// 是否已经被释放
        /// </summary>
        public bool IsDispose
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置播放器类型
        /// </summary>
        public PlayerBrand PlayerBrand
        {
            get;
            protected set;
        }
        /// <summary>
        /// 获取或设置登录句柄
        /// </summary>
        public int LoginHandle
        {
            // A handle that several instances can share when they log in to the same device.
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置实时预览句柄
        /// </summary>
        public int RealHandle
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置录像回放句柄
        /// </summary>
        public int FileHandle
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置下载句柄
        /// </summary>
        public int DownloadHandle
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置查询句柄
        /// </summary>
        public int QueryHandle
        {
            get;
            protected set;
        }

        /// <summary>
        /// A second download handle next to DownloadHandle; it is not used here.
        /// </summary>
        public int DownHandle
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the code saved by the most recent failing call, not one for any given operation.
        /// </summary>
        public virtual int GetLastError()
        {
            return LastErrorCode;
        }

        public virtual string GetLastErrorInfo()
        {
            return LastErrorInfo;
        }

        #region 语音对讲接口
        /// <summary>
        /// 语音对讲开始(单对讲)
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <returns>true代表成功</returns>
        public virtual bool StartVoice(int channel)
        {
            // Players with no talk support leave this false.
            return false;
        }

        /// <summary>
        /// 语音对讲结束(单对讲)
        /// </summary>
        /// <returns>true代表成功</returns>
        public virtual bool StopVoice()
        {
            return false;
        }

        /// <summary>
        /// 多通道语音对讲开始(单对讲)
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <returns>true代表成功</returns>
        public virtual bool StartVoice_MR(int channel)
        {
            return false;
        }

        /// <summary>
        /// 语音对讲开始(双向对讲)
        /// </summary>
        /// <returns>true代表成功</returns>
        public virtual bool ClientAudioStart()
        {
            return false;
        }

        /// <summary>
        /// 语音对讲结束(双向对讲)
        /// </summary>
        /// <returns>true代表成功</returns>
        public virtual bool ClientAudioStop()
        {
            return false;
        }

        /// <summary>
        /// 添加语音广播设备
        /// </summary>
        /// <param name="channel">设备通道号</param>
        /// <returns>-1代表失败</returns>
        public virtual int AddVoiceBroadcastDVR(int channel)
        {
            // -1 means the vendor has no broadcast support.
            return -1;
        }

        /// <summary>
        /// 删除语音广播设备
        /// </summary>
        /// <param name="addResult">添加设备返回值</param>
        /// <returns>true代表成功</returns>
        public virtual bool DelVoiceBroadcastDVR(int addResult)
        {
            return false;
        }
        #endregion

        #region 监听

        /// <summary>
        /// 开始监听
        /// </summary>
        /// <param name="localIp">本地IP</param>
        /// <param name="port">开启端口</param>
        /// <returns></returns>
        public virtual bool StartListen(string localIp, int port)
        {
            // Players that do not support listening return false.
            return false;
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        /// <returns></returns>
        public virtual bool StopListen()
        {
            return false;
        }

        /// <summary>
        /// 布防
        /// </summary>
        /// <returns></returns>
        public virtual bool SetupAlarmChan()
        {
            return false;
        }

        /// <summary>
        /// 撤防
        /// </summary>
        /// <returns></returns>
        public virtual bool CloseAlarmChan()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Dispose only clears the SDK; it does not stop streams or log out, and IsDispose is never
        /// set here.
        /// </summary>
        public void Dispose()
        {
            // For a vendor whose SDK state is shared, this clears it for every instance at the
            // same time.
            CleanSDK();
        }

    }
}
