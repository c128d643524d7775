namespace UDPMessager
{
    public delegate void SendFileStopEventHandler(string remoteIP, int remotePort, int uid);
    public delegate void TxtMessageReceivedEventHandler(string remoteIP, int remotePort, string txtMsg);
    public delegate void TxtMessageBackEventHandler(string remoteIP, int remotePort, string txtMsgBack);
}
