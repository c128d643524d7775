/*
 * Wraps a UdpClient bound to one local address and port. It prefixes each outgoing payload with a
 * Msg byte and raises DataReceived for each incoming datagram. Receiving starts in the constructor
 * and is kept going by OnReceived, which re-arms BeginReceive on each completion. DataReceived
 * fires on the thread that completes the receive, not the UI thread; DataAnalyse only enqueues
 * there. BindLocal and BindAll just switch a flag read in OnReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;

namespace UDPMessager
{
    /// <summary>
    /// 数据接收事件
    /// </summary>
    /// <param name="data"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <param name="remoteEP"></param>
    public delegate void DataReceivedEventHandler(Byte[] data, int offset, int length, System.Net.EndPoint remoteEP);
    
    /// <summary>
    /// Udp Socket
    /// </summary>
    public class UDPSocket
    {
        /// <summary>
        /// 定义Udp协议的套接字的引用
        /// </summary>
        private UdpClient _udpSocket = null;
        /// <summary>
        /// 定义本地状态
        /// </summary>
        private Boolean _isLocal = false;
        /// <summary>
        /// 远程侦听的端口
        /// </summary>
        private int _remoteListenPort = 0;
        /// <summary>
        /// 在接收到数据时,触发该事件
        /// </summary>
        public event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="localIP">所要绑定的本地IP</param>
        /// <param name="localPort">所要绑定的本地端口</param>
        /// <param name="remoteListenPort">远程侦听的端口，广播的时候用到。</param>
        public UDPSocket(String localIP, int localPort, int remoteListenPort)
        {
            this._remoteListenPort = remoteListenPort;
            // Parsing throws on malformed address text, and binding throws a SocketException if
            // the port is already in use.
            this._udpSocket = new UdpClient(new IPEndPoint(IPAddress.Parse(localIP), localPort));
            // AppData.IPList is passed as the async state and comes back as
            // receiveResult.AsyncState in OnReceived.
            this._udpSocket.BeginReceive(new AsyncCallback(OnReceived), AppData.IPList);
        }
       
        /// <summary>
        /// 绑定到一个本地IP进行通讯
        /// </summary>
        public void BindLocal()
        {
            this._isLocal = true;
        }
        
        /// <summary>
        ///绑定到所有可用IP
        /// </summary>
        public void BindAll()
        {
            this._isLocal = false;
        }
        
        /// <summary>
        /// 接收数据到达之后的动作
        /// </summary>
        /// <param name="receiveResult"></param>
        private void OnReceived(IAsyncResult receiveResult)
        {
            Byte[] data = null;
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
            //一次接收只能结束一次、提交一次
            try
            {
                // EndReceive fills ep with the sender's address and port, which is what reaches
                // DataReceived.
                data = this._udpSocket.EndReceive(receiveResult, ref ep);
            }
            catch (SocketException)
            {
                //之前发出的数据被对方拒绝（对方端口已关闭）时接收会出错，继续接收
            }
            // The next receive starts before this datagram is handled, even after a swallowed
            // SocketException, so incoming traffic keeps being read. When there is no data,
            // nothing is raised.
            this._udpSocket.BeginReceive(new AsyncCallback(OnReceived), AppData.IPList);
            if (data == null)
            {
                return;
            }
            if (!this._isLocal)
            {
                // Offset is always 0 and the length is the whole array, which MyDataAnalyse relies
                // on.
                this.OnDataReceived(data, 0, data.Length, ep);
            }
            else
            {
                List<IPAddress> ipList = receiveResult.AsyncState as List<IPAddress>;
                foreach (IPAddress ip in ipList)
                {
                    this.OnDataReceived(data, 0, data.Length, ep);
                    break;
                }
            }
        }

        /// <summary>
        /// 提交数据到数据分析器
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="remoteEP"></param>
        private void OnDataReceived(Byte[] data, int offset, int length, EndPoint remoteEP)
        {
            if (this.DataReceived != null)
            {
                this.DataReceived(data, offset, length, remoteEP);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="remoteIP"></param>
        public void SendData(Msg msg, Byte[] data, String remoteIP,int remotePort)
        {
            // A datagram is one type byte plus the payload. For example, TxtMessage (3) with a
            // 4-byte payload gives a 5-byte datagram starting with 3.
            Byte[] tmp = new Byte[data.Length + 1];
            tmp[0] = (byte)msg;
            Buffer.BlockCopy(data, 0, tmp, 1, data.Length);
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(remoteIP), remotePort);
            // BeginSend starts the send and returns before the datagram goes out.
            this._udpSocket.BeginSend(tmp, tmp.Length, remoteEP, null, null);
        }
    }
}
