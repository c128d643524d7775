/*
 * Message types whose numeric values travel as the first byte of every datagram.
 * UDPSocket.SendData writes them and MyDataAnalyse reads them back, so they must fit in a byte.
 */
namespace UDPMessager
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum Msg : int
    {
        Login = 1,
        LoginBack = 2,
        TxtMessage = 3,
        TxtMessageBack = 4,
        Logout = 5,
        AskSendFile = 6,
        AskSendFileBack = 7,
        SendFileData = 8,
        ReceiveFileOK = 9,
        SendFileStop = 10,
        ReceiveFileStop = 11,
        SendFileDataBack = 12,
        /// <summary>
        /// Values 13 to 30 have no case in either decoder and reach their default branch.
        /// </summary>
        ZMsg13 = 13,
        ZMsg14 = 14,
        ZMsg15 = 15,
        ZMsg16 = 16,
        ZMsg17 = 17,
        ZMsg18 = 18,
        ZMsg19 = 19,
        ZMsg20 = 20,
        ZMsg21 = 21,
        ZMsg22 = 22,
        ZMsg23 = 23,
        ZMsg24 = 24,
        ZMsg25 = 25,
        ZMsg26 = 26,
        ZMsg27 = 27,
        ZMsg28 = 28,
        ZMsg29 = 29,
        ZMsg30 = 30,
    }
}
