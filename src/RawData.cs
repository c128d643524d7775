using System;
using System.Net;

namespace UDPMessager
{
    /// <summary>
    /// 原始数据
    /// </summary>
    public class RawData
    {
        /// <summary>
        /// 原始数据定义
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="remoteEP"></param>
        public RawData(Byte[] data, int offset, int length, EndPoint remoteEP)
        {
            // Buffer holds the caller's array itself, not a copy. UDPSocket passes offset 0 and
            // the whole array length, so Offset is 0 for received datagrams.
            this.Buffer = data;
            this.Offset = offset;
            this.Length = length;
            this.RemoteEP = remoteEP;
        }
        /// <summary>
        /// 数据内容
        /// </summary>
        public Byte[] Buffer;
        /// <summary>
        /// 偏移量
        /// </summary>
        public int Offset;
        /// <summary>
        /// 数据长度
        /// </summary>
        public int Length;
        /// <summary>
        /// 远程地址
        /// </summary>
        public EndPoint RemoteEP;
    }
}
