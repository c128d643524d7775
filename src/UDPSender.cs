using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace UDPMessager
{
    /// <summary>
    /// UDP发送器
    /// </summary>
    public class UDPSender
    {
        /// <summary>
        /// 定义Udp协议的套接字变量
        /// </summary>
        private UDPSocket _udpSocket = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="udpSocket">已创建好的UDP协议的套接字</param>
        public UDPSender(UDPSocket udpSocket)
        {
            _udpSocket = udpSocket;
        }

        /// <summary>
        /// 发送二进制数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="remoteIP"></param>
        public void SendBytes(Msg msg, byte[] bytes, string remoteIP, int remotePort)
        {
            // SendData prepends the Msg byte, so the datagram is one byte longer than bytes.
            _udpSocket.SendData(msg, bytes, remoteIP,remotePort);
        }
        
        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="strings"></param>
        /// <param name="remoteIP"></param>
        public void SendString(Msg msg, string strings, string remoteIP, int remotePort)
        {
            // UTF-16 matches the Encoding.Unicode decoding in MyDataAnalyse. For example, "ab"
            // becomes 4 payload bytes.
            this._udpSocket.SendData(msg, Encoding.Unicode.GetBytes(strings), remoteIP,remotePort);
        }

        /// <summary>
        /// 发送对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="remoteIP"></param>
        public void SendObject(Msg msg, Object obj, string remoteIP, int remotePort)
        { 
            using (MemoryStream ms = new MemoryStream())
            {
                // The payload is BinaryFormatter output, so the receiver must deserialize it the
                // same way.
                new BinaryFormatter().Serialize(ms, obj);
                this._udpSocket.SendData(msg, ms.ToArray(), remoteIP, remotePort);
            }
        }

        /// <summary>
        /// 发送整数
        /// </summary>
        /// <param name="int32"></param>
        /// <param name="remoteIP"></param>
        public void SendInt(Msg msg, int int32, string remoteIP, int remotePort)
        {
            // BitConverter uses the machine's byte order, the same order BitConverter.ToInt32
            // reads on the receiving side.
            byte[] bytes = BitConverter.GetBytes(int32);
            this._udpSocket.SendData(msg,bytes, remoteIP,remotePort);
        }
    }
}
