using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using UDPMessager.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UDPMessager.Tests
{
    /// <summary>
    /// 测试用的对端：像程序一样组装 UDPSocket → MyDataAnalyse → MyDataDeal 和 UDPSender，并记下收到的每个事件
    /// </summary>
    public class Peer
    {
        /// <summary>
        /// Set once to 11100 by the static constructor and used as both the local and the remote
        /// port of every peer.
        /// </summary>
        public static readonly int Port;
        /// <summary>
        /// 广播地址上的对端 127.0.0.2，整个测试进程共用（套接字不能关闭）
        /// </summary>
        public static readonly Peer Remote;

        static Peer()
        {
            //测试线程不处理窗体消息，不能让窗体装上 WindowsFormsSynchronizationContext，否则 xunit 在测试之间会卡住
            WindowsFormsSynchronizationContext.AutoInstall = false;
            //测试只用回环地址：登录和退出信息“广播”给 127.0.0.2
            Settings.Default["Port"] = Port = 11100;
            Settings.Default["BroadcastIP"] = "127.0.0.2";
            // Created after the settings are written, so it binds to the broadcast address they
            // now hold.
            Remote = new Peer(Settings.Default.BroadcastIP);
        }

        public readonly string IP;
        public readonly UDPSocket Socket;
        public readonly MyDataAnalyse Analyse;
        public readonly MyDataDeal Deal;
        public readonly UDPSender Sender;
        /// <summary>
        /// Lines of the form "kind ip:port args"; the lock in Add and Events lets handlers and the
        /// test thread use the list together.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public Peer(string ip)
        {
            IP = ip;
            // Every peer uses the same port, so peers differ only by loopback address.
            Socket = new UDPSocket(ip, Port, Port);
            Analyse = new MyDataAnalyse(Socket);
            Deal = new MyDataDeal(Analyse);
            Sender = new UDPSender(Socket);
            Deal.Login += (rip, rport, s) => Add("Login", rip, rport, s);
            Deal.LoginBack += (rip, rport, s) => Add("LoginBack", rip, rport, s);
            Deal.TxtMessageReceived += (rip, rport, s) => Add("TxtMessageReceived", rip, rport, s);
            Deal.TxtMessageBack += (rip, rport, s) => Add("TxtMessageBack", rip, rport, s);
            Deal.Logout += (rip, rport, s) => Add("Logout", rip, rport, s);
            // Arguments are reordered so the uid comes first in every file message line.
            Deal.AskSendFile += (rip, rport, name, length, uid) => Add("AskSendFile", rip, rport, uid, length, name);
            Deal.AskSendFileBack += (rip, rport, result, uid) => Add("AskSendFileBack", rip, rport, uid, result);
            // Data is logged as Base64 so any bytes fit in one space-separated line.
            Deal.SendFileData += (rip, rport, data, uid, part) => Add("SendFileData", rip, rport, uid, part, Convert.ToBase64String(data));
            Deal.ReceiveFileOK += (rip, rport, uid) => Add("ReceiveFileOK", rip, rport, uid);
            Deal.SendFileStop += (rip, rport, uid) => Add("SendFileStop", rip, rport, uid);
            Deal.ReceiveFileStop += (rip, rport, uid) => Add("ReceiveFileStop", rip, rport, uid);
            Deal.SendFileDataBack += (rip, rport, uid, part) => Add("SendFileDataBack", rip, rport, uid, part);
            Analyse.Start();
            Deal.Start();
        }

        private void Add(string kind, string remoteIP, int remotePort, params object[] args)
        {
            lock (_log)
            {
                _log.Add(kind + " " + remoteIP + ":" + remotePort + " " + string.Join(" ", args));
            }
        }

        /// <summary>
        /// 记下的、以 prefix 开头的事件
        /// </summary>
        public string[] Events(string prefix)
        {
            lock (_log)
            {
                return _log.Where(l => l.StartsWith(prefix)).ToArray();
            }
        }

        /// <summary>
        /// 等到收到 entry 这个事件
        /// </summary>
        public void WaitFor(string entry)
        {
            // Events narrows by prefix and Contains then needs a whole equal line, so a longer
            // line with the same start does not count.
            Until(() => Events(entry).Contains(entry));
        }

        public void Stop()
        {
            Analyse.Stop();
            Deal.Stop();
        }

        /// <summary>
        /// 处理窗体消息，直到条件成立（最多10秒）
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            // The condition is tested before each pump; after 10 seconds the assert fails the
            // test, and in between DoEvents runs pending form messages and timer ticks on this
            // thread.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "等待超时");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 像用户一样在 frmLogin 中以 alice 登录，返回打开的 frmMain
        /// </summary>
        public static frmMain Login(string localIP)
        {
            frmLogin login = new frmLogin();
            login.Show();
            Find(login, "textBox1").Text = "alice";
            Find(login, "comboBox1").Text = localIP;
            ((Button)Find(login, "button1")).PerformClick();
            // The newest open frmMain is taken as the one this login opened.
            return Application.OpenForms.OfType<frmMain>().Last();
        }

        public static byte[] Concat(params byte[][] parts)
        {
            // Joins the parts in order, e.g. a 4-byte uid then a 4-byte part number gives an
            // 8-byte payload.
            return parts.SelectMany(p => p).ToArray();
        }

        public static Control Find(Form form, string name)
        {
            // Searches child controls too and takes the first match; a missing name throws instead
            // of returning null.
            return form.Controls.Find(name, true)[0];
        }
    }
}
