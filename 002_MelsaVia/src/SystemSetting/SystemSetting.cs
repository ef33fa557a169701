/*
 * Holds the code-behind halves of several WPF settings pages, along with plain property classes
 * that carry stream parameters and device configuration. Most page constructors only call
 * InitializeComponent, which loads the matching XAML. No other work is done in those constructors.
 * HowellConfig and DorleroConfig put SDK structures together with lists of ID/value pairs, so one
 * object can hold a whole set of device settings. About does more than load its XAML: it also
 * shows the running application's assembly version.
 */
using MelsaVia.PlayerController;
using MelsaVia.RealPlay;
using MelsaVia.SystemConfig;
using MelsaVia.SystemSetting.SysSetting;
using MelsaVia.SystemSetting.Voide;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace MelsaVia.SystemSetting
{
    /// <summary>
    /// Interaction logic for SystemSetting.xaml
    /// </summary>
    public partial class SystemSetting : Page
    {
        #region 语言变化事件监听
        /// <summary>
        /// Handlers with this signature receive the newly chosen language as an EnumLanguage value.
        /// </summary>
        public delegate void ChangeLangua(EnumLanguage enumLanguage);
        #endregion
        #region 关闭系统设置
        /// <summary>
        /// A callback with no arguments and no result, used to signal that system settings should
        /// close.
        /// </summary>
        public delegate void CloseRoced(); 
        #endregion

    }

    #region 视频管理相关实体类
    /// <summary>
    /// 扩展类
    /// </summary>
    public class ExpandClass
    {
        /// <summary>
        /// 名称标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 页面
        /// </summary>
        public string DockContent { get; set; }

    }
    #endregion

    #region 码流模型一
    /// <summary>
    /// 码流模型
    /// </summary>
    public class StreamModel
    {

        /// <summary>
        /// 比特率
        /// </summary>
        public int BiTeLv { get; set; }
        /// <summary>
        /// 视频质量
        /// </summary>
        public string ShiPinZhiLiang { get; set; }
        /// <summary>
        /// 帧率
        /// </summary>
        public int ZhenLv { get; set; }
        /// <summary>
        /// 编码格式
        /// </summary>
        public string BianMa { get; set; }
        /// <summary>
        /// 帧间隔
        /// </summary>
        public int ZhenJianGe { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 码流类型
        /// </summary>
        public string MaLiuLeiXing { get; set; }
    } 
    #endregion
}

namespace MelsaVia.SystemSetting.Voide
{
    /// <summary>
    /// Interaction logic for BackPlay.xaml
    /// </summary>
    public partial class BackPlay : Page
    {
        public BackPlay()
        {
            // InitializeComponent must run before the page uses any element named in its XAML,
            // because those fields stay null until it returns.
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.Voide
{
    /// <summary>
    /// Interaction logic for SaveSdCard.xaml
    /// </summary>
    public partial class SaveSdCard : Page
    {
        /// <summary>
        /// Like the other video pages, this constructor only loads its XAML layout.
        /// </summary>
        public SaveSdCard()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.Voide
{
    /// <summary>
    /// Interaction logic for SaveVoide.xaml
    /// </summary>
    public partial class SaveVoide : Page
    {
        public SaveVoide()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.Voide
{
    /// <summary>
    /// Interaction logic for SaveVoidePatch.xaml
    /// </summary>
    public partial class SaveVoidePatch : Page
    {
        public SaveVoidePatch()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.Voide
{
    /// <summary>
    /// Interaction logic for SdFormat.xaml
    /// </summary>
    public partial class SdFormat : Page
    {
        public SdFormat()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.SysSetting
{
    /// <summary>
    /// Interaction logic for CameraSet.xaml
    /// </summary>
    public partial class CameraSet : Page
    {
        /// <summary>
        /// Only the XAML is loaded here; this page has no setup of its own in the constructor.
        /// </summary>
        public CameraSet()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.CameraSettingPage
{
    /// <summary>
    /// Interaction logic for CameraSetting.xaml
    /// 相机设置页
    /// </summary>
    public partial class CameraSetting : Page
    {
        /// <summary>
        /// This constructor only loads its XAML, in the same way as the settings pages above.
        /// </summary>
        public CameraSetting()
        {
            InitializeComponent();
        }
    }
}

namespace MelsaVia.SystemSetting.SysSetting
{
    /// <summary>
    /// Groups one device's settings by section. Most properties are SDK structures taken as they
    /// stand, and OSD is the exception.
    /// </summary>
    public class HowellConfig
    {

        public PlayerSDKLib.SDKWrapper.HowellSDK.ntp_info_t DEVICEINTO { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK.tNetworkSetInfo NETWORK { get; set; }
        public SystemInfo IMAGESETING { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK.tEncodeInfo VIDEO { get; set; }

        /// <summary>
        /// OSD is kept as a list of identifier/value pairs instead of one structure, so it can hold
        /// any number of entries.
        /// </summary>
        public List<HowellConfigItem> OSD { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK.TonvifInfo ONVIF { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK.TGBInfo GB2881 { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK._kx_tAppPorts _Kx_TAppPorts { get; set; }
    }

    /// <summary>
    /// Pairs an SDK identifier with its setting, which is kept as text whatever type the identifier
    /// implies.
    /// </summary>
    public class HowellConfigItem
    {
        public PlayerSDKLib.Player.kxIDD Name { get; set; }
        public string Value { get; set; }
    }

}

namespace MelsaVia.SystemSetting.SysSetting
{
    /// <summary>
    /// Combines a list of commands with several SDK structures, so that one object carries a full
    /// configuration set.
    /// </summary>
    public class DorleroConfig
    {
        public List<DorleroConfigCmd> CmdList { get; set; }

        public PlayerSDKLib.SDKWrapper.HowellSDK.tNetworkSetInfo tNetworkSetInfo { get; set; }

        public SystemInfo systemInfo { get; set; }

        public PlayerSDKLib.SDKWrapper.HowellSDK.KXTimeZone TimeZone { get; set; }
        public PlayerSDKLib.SDKWrapper.HowellSDK.TonvifInfo tonvifInfo { get; set; }

    }

    public class DorleroConfigCmd
    {
        /// <summary>
        /// CmdName is nullable, so an entry can exist with a Value but without any command
        /// identifier.
        /// </summary>
        public Nullable<PlayerSDKLib.Player.kxIDD> CmdName { get; set; }
        public string Value { get; set; }
    }
}


namespace MelsaVia.SystemConfig
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About
    {
        public About()
        {
            InitializeComponent();
            // ResourceAssembly is the assembly that holds the application's resources, so this
            // reads the version the application was built with.
            var verInfo = System.Windows.Application.ResourceAssembly.GetName().Version;
            // Version.ToString() with no argument prints every defined component, for example
            // 1.0.0.0.
            lblVersion.Text =verInfo.ToString();
        }
    }
}


namespace MelsaVia.RealPlay
{
    /// <summary>
    /// PlayVideo.xaml 的交互逻辑
    /// </summary>
    public partial class PlayVideo
    {
        /// <summary>
        /// Only the XAML for the playback view is loaded here.
        /// </summary>
        public PlayVideo()
        {
            InitializeComponent();
        }

    }
}
