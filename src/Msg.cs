namespace UDPMessager
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum Msg : int
    {
        ZMsg1 = 1,
        ZMsg2 = 2,
        ZMsg3 = 3,
        ZMsg4 = 4,
        ZMsg5 = 5,
        ZMsg6 = 6,
        ZMsg7 = 7,
        ZMsg8 = 8,
        ZMsg9 = 9,
        ZMsg10 = 10,
        ZMsg11 = 11,
        ZMsg12 = 12,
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
