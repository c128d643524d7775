using System;

namespace UDPMessager
{
    /// <summary>
    /// 收到的数据
    /// </summary>
    public class Data
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="content"></param>
        /// <param name="remoteIP"></param>
        public Data(Msg msg, Object content, String remoteIP,int remotePort)
        {
            // Content's runtime type depends on Msg. It is a string, a boxed int or an object
            // array, as built by MyDataAnalyse and unpacked by MyDataDeal.
            this.Msg = msg;
            this.Content = content;
            this.RemoteIP = remoteIP;
            this.RemotePort = remotePort;
        }

        /// <summary>
        /// 消息
        /// </summary>
        public Msg Msg;

        /// <summary>
        /// 内容
        /// </summary>
        public object Content;

        /// <summary>
        /// 远程IP地址
        /// </summary>
        public string RemoteIP;

        /// <summary>
        /// 远程端口
        /// </summary>
        public int RemotePort;
    }
}
