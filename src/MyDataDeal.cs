/*
 * Turns each decoded message into a typed event. Deal switches on the Msg value, unpacks the
 * Content object that MyDataAnalyse built, and raises the matching event with the sender's IP and
 * port. Deal runs on the DataDeal background worker, so every event fires on that thread. Handlers
 * that touch controls must marshal to the UI thread, as frmReceiveFile does with BeginInvoke. A
 * message whose event has no subscriber is dropped. The casts hold only for the exact content
 * shapes MyDataAnalyse produces, so a change to one side's payload layout must be made on the
 * other as well.
 */
namespace UDPMessager
{
    /// <summary>
    /// 登录委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="remoteName"></param>
    public delegate void LoginEventHandler(string remoteIP, int remotePort, string remoteName);
    /// <summary>
    /// 登录回应委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="remoteName"></param>
    public delegate void LoginBackEventHandler(string remoteIP, int remotePort, string remoteName);
    /// <summary>
    /// 文本发送委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="txtMsg"></param>
    public delegate void TxtMessageReceivedEventHandler(string remoteIP, int remotePort, string txtMsg);
    /// <summary>
    /// 文本回复委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="txtMsgBack"></param>
    public delegate void TxtMessageBackEventHandler(string remoteIP, int remotePort, string txtMsgBack);
    /// <summary>
    /// 退出程序委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="remoteName"></param>
    public delegate void LogoutEventHandler(string remoteIP, int remotePort, string remoteName);
    /// <summary>
    /// 请求发送文件委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="filename"></param>
    /// <param name="length"></param>
    /// <param name="uid"></param>
    public delegate void AskSendFileEventHandler(string remoteIP, int remotePort, string filename, long length, int uid);
    /// <summary>
    /// 请求发送文件回应委托
    /// 
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="result"></param>
    /// <param name="uid"></param>
    public delegate void AskSendFileBackEventHandler(string remoteIP, int remotePort, int result, int uid);
    /// <summary>
    /// 发送文件数据委托
    /// 
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="data"></param>
    /// <param name="uid"></param>
    /// <param name="part"></param>
    public delegate void SendFileDataEventHandler(string remoteIP, int remotePort, byte[] data, int uid, int part);
    /// <summary>
    /// 接收文件完毕委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="uid"></param>
    public delegate void ReceiveFileOKEventHandler(string remoteIP, int remotePort, int uid);
    /// <summary>
    /// 发送文件中止委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="uid"></param>
    public delegate void SendFileStopEventHandler(string remoteIP, int remotePort, int uid);
    /// <summary>
    /// 接收文件中止委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="uid"></param>
    public delegate void ReceiveFileStopEventHandler(string remoteIP, int remotePort, int uid);
    /// <summary>
    /// 发送文件数据返回消息委托
    /// </summary>
    /// <param name="remoteIP"></param>
    /// <param name="uid"></param>
    /// <param name="part"></param>
    public delegate void SendFileDataBackEventHandler(string remoteIP, int remotePort, int uid, int part);
    /// <summary>
    /// 回复委托
    /// </summary>
    /// <param name="oldmsg"></param>
    /// <param name="remoteIP"></param>
    public delegate void ReplyEventHandler(string oldmsg, string remoteIP);

/// <summary>
    /// 数据处理器
    /// </summary>
    public class MyDataDeal : DataDeal
    {
        /// <summary>
        /// Each event matches one case in Deal. Subscribers receive every message of that type from
        /// any sender and must filter by IP or uid themselves.
        /// </summary>
        public event LoginEventHandler Login;
        public event LoginBackEventHandler LoginBack;
        public event TxtMessageReceivedEventHandler TxtMessageReceived;
        public event TxtMessageBackEventHandler TxtMessageBack;
        public event LogoutEventHandler Logout;
        public event AskSendFileEventHandler AskSendFile;
        public event AskSendFileBackEventHandler AskSendFileBack;
        public event SendFileDataEventHandler SendFileData;
        public event ReceiveFileOKEventHandler ReceiveFileOK;
        public event SendFileStopEventHandler SendFileStop;
        public event ReceiveFileStopEventHandler ReceiveFileStop;
        public event SendFileDataBackEventHandler SendFileDataBack;
       
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataAnalyse"></param>
        public MyDataDeal(DataAnalyse dataAnalyse)
            : base(dataAnalyse)
        {
        }

        /// <summary>
        /// 正真的逻辑程序
        /// </summary>
        /// <param name="data"></param>
        protected override void Deal(Data data)
        {
            // When MyDataAnalyse is the analyser, only the twelve types it decodes reach this
            // switch.
            switch (data.Msg)
            {
                    //处理登录信息
                case Msg.Login:
                    // Because of the null check, a Login with no subscriber is simply discarded;
                    // it is not kept for a later subscriber.
                    if (Login != null)
                    {
                        // Content is the UTF-16 string decoded by MyDataAnalyse for Login,
                        // LoginBack, TxtMessage, TxtMessageBack and Logout alike, and ToString
                        // returns it unchanged.
                        Login(data.RemoteIP, data.RemotePort,data.Content.ToString());
                    }
                    break;
                    //处理登录回复信息
                case Msg.LoginBack:
                    if (LoginBack != null)
                    {
                        LoginBack(data.RemoteIP, data.RemotePort, data.Content.ToString());
                    }
                    break;
                    //处理文本信息
                case Msg.TxtMessage:
                    if (TxtMessageReceived != null)
                    {
                        // TxtMessageReceived is the event for Msg.TxtMessage; its name differs
                        // from the enum name.
                        TxtMessageReceived(data.RemoteIP, data.RemotePort, data.Content.ToString());
                    }
                    break;
                    //处理文本信息回复
                case Msg.TxtMessageBack:
                    if (TxtMessageBack != null)
                    {
                        TxtMessageBack(data.RemoteIP, data.RemotePort, data.Content.ToString());
                    }
                    break;
                    //处理退出信息
                case Msg.Logout:
                    if (Logout != null)
                    {
                        Logout(data.RemoteIP, data.RemotePort, data.Content.ToString());
                    }
                    break;
                    //处理发送文件图标
                case Msg.AskSendFile:
                    if (AskSendFile != null)
                    {
                        // The array is {uid, length, fileName}, but the event takes them in the
                        // order fileName, length, uid. The unboxing casts need the boxed types to
                        // be exactly int and long, which MyDataAnalyse supplies.
                        object[] objs = data.Content as object[];
                        int uid = (int)objs[0];
                        // This is the total file size in bytes, taken from bytes 5–12 of the
                        // datagram.
                        long length = (long)objs[1];
                        string fileName = objs[2].ToString();
                        AskSendFile(data.RemoteIP,data.RemotePort,fileName,length,uid);
                    }
                    break;
                    //处理接收文件图标
                case Msg.AskSendFileBack:
                    if (AskSendFileBack != null)
                    {
                        // The array is {uid, result}, while the event takes result before uid.
                        object[] objs = data.Content as object[];
                        int uid = (int)objs[0];
                        int result  = (int)objs[1];
                        // result is 1 for accepted and 0 for refused when the reply comes from
                        // frmReceiveFile.GetReplyResult.
                        AskSendFileBack(data.RemoteIP,data.RemotePort,result,uid);
                    }
                    break;
                    //处理文件数据图标
                case Msg.SendFileData:
                    if (SendFileData != null)
                    {
                        // The array is {uid, part, bytes}, and the event takes bytes first, then
                        // uid and part. bytes is a fresh copy made by MyDataAnalyse and may be
                        // empty.
                        object[] objs = data.Content as object[];
                        int uid = (int)objs[0];
                        int part = (int)objs[1];
                        byte[] bytes = objs[2] as byte[];
                        // part is the 1-based sequence number that frmReceiveFile checks against
                        // its own counter.
                        SendFileData(data.RemoteIP, data.RemotePort, bytes, uid, part);
                    }
                    break;
                    //处理接收文件完毕图标
                case Msg.ReceiveFileOK:
                    if (ReceiveFileOK != null)
                    {
                        // For ReceiveFileOK, SendFileStop and ReceiveFileStop, the content is a
                        // single boxed int holding the transfer uid.
                        int uid = (int)data.Content;
                        // An (int) unbox throws InvalidCastException if Content is not a boxed
                        // int; MyDataAnalyse boxes an int for each of these three types.
                        ReceiveFileOK(data.RemoteIP, data.RemotePort, uid);
                    }
                    break;
                    //处理文件发送中止图标
                case Msg.SendFileStop:
                    if (SendFileStop != null)
                    {
                        int uid = (int)data.Content;
                        SendFileStop(data.RemoteIP, data.RemotePort, uid);
                    }
                    break;
                    //处理文件接收中止图标
                case Msg.ReceiveFileStop:
                    if (ReceiveFileStop != null)
                    {
                        int uid = (int)data.Content;
                        ReceiveFileStop(data.RemoteIP, data.RemotePort, uid);
                    }
                    break;
                    //处理文件数据回复图标
                case Msg.SendFileDataBack:
                    if (SendFileDataBack != null)
                    {
                        // Unlike AskSendFileBack, the array order {uid, part} matches the event's
                        // argument order.
                        object[] objs = data.Content as object[];
                        int uid = (int)objs[0];
                        int part = (int)objs[1];
                        SendFileDataBack(data.RemoteIP, data.RemotePort,uid,part);
                    }
                    break;
                default:
                    // Values with no case here are handed to the empty base method and ignored.
                    base.Deal(data);
                    break;
            }
        }
    }
}
