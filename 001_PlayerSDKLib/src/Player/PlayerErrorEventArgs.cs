/*
 * Event data for a player error: a numeric code and a message, both settable only inside this
 * assembly.
 */
using System;
namespace PlayerSDKLib.Player
{
    public class PlayerErrorEventArgs : EventArgs
    {
        public int ErrorCode
        {
            get;
            internal set;
        }
        /// <summary>
        /// 获取错误的详细内容
        /// </summary>
        public string ErrorMsg
        {
            get;
            internal set;
        }
    }

}
