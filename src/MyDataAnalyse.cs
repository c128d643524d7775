/*
 * Decodes each raw datagram by its first byte, a Msg value, and passes the payload to OnAnalysed
 * with the sender's IP text and port. Text messages carry a UTF-16 string after the type byte.
 * File messages carry fixed-size integers in the machine's byte order, read with BitConverter,
 * sometimes followed by variable data. The shapes built here (a string, a boxed int or an object
 * array) are exactly what MyDataDeal.Deal unpacks, so both must change together. Offsets assume
 * the datagram starts at index 0 of Buffer, as UDPSocket delivers it.
 */
using System;
using System.Text;
using System.Net;

namespace UDPMessager
{
    public class MyDataAnalyse : DataAnalyse
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="udpSocket"></param>
        public MyDataAnalyse(UDPSocket udpSocket)
            : base(udpSocket)
        {
        }

        /// <summary>
        /// 分析
        /// </summary>
        /// <param name="rawData"></param>
        protected override void Analyse(RawData rawData)
        {
            //得到远程IP和端口
            string remoteIP = (rawData.RemoteEP as IPEndPoint).Address.ToString();
            int remotePort = (rawData.RemoteEP as IPEndPoint).Port;
            // An empty datagram carries no type byte and is dropped without raising anything.
            if (rawData.Buffer.Length > 0)
            {
                //消息MSG
                Msg msg = (Msg)rawData.Buffer[0];
                // Any byte outside the cases below, including 13 to 30 and numbers with no Msg
                // name, reaches default and is dropped by the empty base method.
                switch (msg)
                {
                        //登录信息
                    case Msg.Login:
                        // Everything after the type byte is decoded as UTF-16. A datagram of just
                        // the type byte yields an empty string.
                        string returnText = Encoding.Unicode.GetString(rawData.Buffer, 1, rawData.Length - 1);
                        this.OnAnalysed(msg, returnText,remoteIP,remotePort);
                        break;
                        //登录回应
                    case Msg.LoginBack:
                        returnText = Encoding.Unicode.GetString(rawData.Buffer, 1, rawData.Length - 1);
                        this.OnAnalysed(msg, returnText, remoteIP, remotePort);
                        break;
                        //发送文本信息
                    case Msg.TxtMessage:
                        returnText = Encoding.Unicode.GetString(rawData.Buffer, 1, rawData.Length - 1);
                        this.OnAnalysed(msg,returnText,remoteIP,remotePort);
                        break;
                        //发送文本回复
                    case Msg.TxtMessageBack:
                        returnText = Encoding.Unicode.GetString(rawData.Buffer, 1, rawData.Length - 1);
                        this.OnAnalysed(msg,returnText,remoteIP,remotePort);
                        break;
                        //退出
                    case Msg.Logout:
                        returnText = Encoding.Unicode.GetString(rawData.Buffer, 1, rawData.Length - 1);
                        this.OnAnalysed(msg,returnText,remoteIP,remotePort);
                        break;
                        //发送文件图标（请求发送文件）
                    case Msg.AskSendFile:
                        //数据不完整时丢弃，否则转换出错会结束分析线程
                        if (rawData.Length < 13)
                            break;
                        // Byte 0 is the type, bytes 1–4 the uid, bytes 5–12 the file length as a
                        // 64-bit value, and bytes 13 onward the file name in UTF-16. For example,
                        // a 5-character name gives a 23-byte datagram: 13 + 10.
                        int uid0 = BitConverter.ToInt32(rawData.Buffer, 1);
                        long length = BitConverter.ToInt64(rawData.Buffer, 5);
                        string fileName = Encoding.Unicode.GetString(rawData.Buffer, 13, rawData.Length - 13);
                        this.OnAnalysed(msg, new Object[] {uid0,length,fileName },remoteIP,remotePort);
                        break;
                        //接收文件图标（发送文件回复）
                    case Msg.AskSendFileBack:
                        // The uid is at bytes 1–4 and the result at bytes 5–8, so at least 9 bytes
                        // are needed. This is the layout frmReceiveFile.GetReplyResult produces
                        // once the type byte is added.
                        if (rawData.Length < 9)
                            break;
                        int uid = BitConverter.ToInt32(rawData.Buffer,1);
                        int result = BitConverter.ToInt32(rawData.Buffer,5);
                        this.OnAnalysed(msg, new Object[] {uid,result },remoteIP,remotePort);
                        break;
                        //数据图标（发送文件数据）
                    case Msg.SendFileData:
                        if (rawData.Length < 9)
                            break;
                        int uid1 = BitConverter.ToInt32(rawData.Buffer, 1);
                        int part = BitConverter.ToInt32(rawData.Buffer, 5);
                        // Bytes after the 8-byte header are copied into a new array, so a 9-byte
                        // datagram gives an empty array.
                        byte[] datas = new byte[rawData.Length - 9];
                        Buffer.BlockCopy(rawData.Buffer, 9, datas, 0, datas.Length);
                        this.OnAnalysed(msg, new Object[] { uid1, part, datas }, remoteIP, remotePort);
                        break;
                        //完成图标（接收文件完毕）
                    case Msg.ReceiveFileOK:
                        // The three stop and finish messages carry only a 4-byte uid after the
                        // type byte, so 5 bytes is the minimum.
                        if (rawData.Length < 5)
                            break;
                        int uid2 = BitConverter.ToInt32(rawData.Buffer, 1);
                        this.OnAnalysed(msg, uid2,remoteIP,remotePort);
                        break;
                        //停止图标（发送文件中止）
                    case Msg.SendFileStop:
                        if (rawData.Length < 5)
                            break;
                        int uid3 = BitConverter.ToInt32(rawData.Buffer, 1);
                        this.OnAnalysed(msg,uid3,remoteIP,remotePort);
                        break;
                        //停止图标（接收文件中止）
                    case Msg.ReceiveFileStop:
                        if (rawData.Length < 5)
                            break;
                        int uid4 = BitConverter.ToInt32(rawData.Buffer, 1);
                        this.OnAnalysed(msg, uid4, remoteIP, remotePort);
                        break;
                        //接收文件数据回复
                    case Msg.SendFileDataBack: //跟AskSendFileBack相同
                        // The second integer is the number of parts the receiver has written, as
                        // built by frmReceiveFile.GetSendFileBackInfo.
                        if (rawData.Length < 9)
                            break;
                        int uid5 = BitConverter.ToInt32(rawData.Buffer, 1);
                        int part1 = BitConverter.ToInt32(rawData.Buffer, 5);
                        this.OnAnalysed(msg, new object[] { uid5, part1 }, remoteIP, remotePort);
                        break;
                    default:
                        base.Analyse(rawData);
                        break;
                }
            }
        }
    }
}
