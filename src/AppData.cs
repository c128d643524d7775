using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UDPMessager
{
    /// <summary>
    /// 程序公用数据
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// 本机的IPv4地址列表
        /// </summary>
        public static readonly List<IPAddress> IPList = NetworkInterface.GetAllNetworkInterfaces()
            .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
            .Select(ua => ua.Address)
            .Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
            .ToList();
    }
}
