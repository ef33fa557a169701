/*
 * Carries one device message to event handlers as EventArgs: where it came from (address, port,
 * name), when it arrived, its type, an attached object and two status flags. Every member is an
 * auto-property with a public setter and no checks, so any handler can change any value.
 */
using System;

namespace PlayerSDKLib.Player
{
    public class DeviceMessageInfo : EventArgs
    {
        /// <summary>
        /// 获取或设置消息来自设备的IP地址
        /// </summary>
        public string DeviceIp
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置消息来自设备的端口号
        /// </summary>
        public int DevicePort
        {
            get;
            set;
        }


        /// <summary>
        /// 获取或设置消息来自设备的名称
        /// </summary>
        public string DeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置消息来自设备的时间
        /// </summary>
        public DateTime MessageTime
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或设置消息来自设备的类型
        /// </summary>
        public DeviceMessageType MessageType
        {
            get;
            set;
        }
        /// <summary>
        /// 消息附加数据
        /// </summary>
        public object Tag
        {
            // Typed as object, so a handler has to cast it to whatever the sender stored.
            get;
            set;
        }

        /// <summary>
        /// 当前消息是否已经处理过
        /// </summary>
        public bool IsProcessed
        {
            get;
            set;
        }

        public bool IsReceiced
        {
            get;
            set;
        }
    }
}
