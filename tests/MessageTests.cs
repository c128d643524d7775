using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace UDPMessager.Tests
{
    public class MessageTests
    {
        private static readonly Peer Bob = Peer.Remote;
        private static readonly int Port = Peer.Port;
        /// <summary>
        /// The info alice's messages carry: the user name, a bar, then this machine's name.
        /// </summary>
        private static readonly string AliceInfo = "alice|" + Environment.MachineName;

        [Fact]
        public void LoginIsBroadcastAndALoginIsListedAndAnswered()
        {
            frmMain alice = Peer.Login("127.0.0.1");
            try
            {
                // The login reaches Bob because Peer sets the broadcast address to his address,
                // 127.0.0.2.
                Bob.WaitFor("Login 127.0.0.1:" + Port + " " + AliceInfo);
                Bob.Sender.SendString(Msg.Login, "bob|BOBPC", "127.0.0.1", Port);
                // A Login from Bob has to be answered with LoginBack carrying alice's info.
                Bob.WaitFor("LoginBack 127.0.0.1:" + Port + " " + AliceInfo);
                ListView list = (ListView)Peer.Find(alice, "listView1");
                // Items are keyed by ip:port, and the subitems split Bob's info bob|BOBPC into
                // name and machine, followed by his IP.
                Peer.Until(() => list.Items.ContainsKey(Bob.IP + ":" + Port));
                ListViewItem item = list.Items[Bob.IP + ":" + Port];
                Assert.Equal(new[] { "bob", "BOBPC", Bob.IP }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            }
            finally
            {
                alice.Close();
            }
        }

        [Fact]
        public void TextIsShownAndAnsweredWithItsReceipt()
        {
            frmMain alice = Peer.Login("127.0.0.3");
            try
            {
                string from = "127.0.0.3:" + Port;
                ListView list = (ListView)Peer.Find(alice, "listView1");
                TextBox area = (TextBox)Peer.Find(alice, "textBox1");
                TextBox input = (TextBox)Peer.Find(alice, "textBox2");
                Button send = (Button)Peer.Find(alice, "button1");
                Bob.Sender.SendString(Msg.LoginBack, "bob|BOBPC", "127.0.0.3", Port);
                Peer.Until(() => list.Items.Count == 1);
                // Selecting Bob makes him the target of the send button.
                list.Items[0].Selected = true;

                // A blank message is tried first; the Single check below shows that only the
                // second click reached Bob.
                input.Text = " ";
                send.PerformClick();
                input.Text = "你好";
                send.PerformClick();
                Bob.WaitFor("TxtMessageReceived " + from + " 你好");
                Assert.Single(Bob.Events("TxtMessageReceived " + from));
                // Bob's receipt echoes the text, and alice shows it with Bob's name.
                Bob.Sender.SendString(Msg.TxtMessageBack, "你好", "127.0.0.3", Port);
                Peer.Until(() => area.Text.Contains("bob 已收到：你好"));

                Bob.Sender.SendString(Msg.TxtMessage, "在吗", "127.0.0.3", Port);
                // Incoming text is answered with TxtMessageBack carrying the same text.
                Bob.WaitFor("TxtMessageBack " + from + " 在吗");
                Peer.Until(() => area.Text.Contains("bob 说：在吗"));
            }
            finally
            {
                alice.Close();
            }
        }

        [Fact]
        public void LogoutRemovesThePeerAndClosingSendsIt()
        {
            frmMain alice = Peer.Login("127.0.0.4");
            ListView list = (ListView)Peer.Find(alice, "listView1");
            Bob.Sender.SendString(Msg.LoginBack, "bob|BOBPC", "127.0.0.4", Port);
            Peer.Until(() => list.Items.Count == 1);
            Bob.Sender.SendString(Msg.Logout, "bob|BOBPC", "127.0.0.4", Port);
            // Logout from Bob removes his item from the list.
            Peer.Until(() => list.Items.Count == 0);

            alice.Close();
            // Closing frmMain sends Logout with alice's info, and afterwards no frmLogin is left
            // open.
            Bob.WaitFor("Logout 127.0.0.4:" + Port + " " + AliceInfo);
            Assert.Empty(Application.OpenForms.OfType<frmLogin>());
        }

        [Fact]
        public void SendObjectSendsTheSerializedObject()
        {
            byte[] received = null;
            DataReceivedEventHandler handler = (data, offset, length, ep) =>
            {
                // The first byte of each datagram is the message kind, so this handler keeps only
                // the ZMsg13 datagram that Bob sends to himself below.
                if (data[0] == (byte)Msg.ZMsg13)
                {
                    received = data;
                }
            };
            Bob.Socket.DataReceived += handler;
            try
            {
                Bob.Sender.SendObject(Msg.ZMsg13, new List<string> { "a", "乙" }, Bob.IP, Port);
                Peer.Until(() => received != null);
            }
            finally
            {
                Bob.Socket.DataReceived -= handler;
            }
            // Skips the kind byte; the rest is the BinaryFormatter stream of the list.
            object obj = new BinaryFormatter().Deserialize(new MemoryStream(received, 1, received.Length - 1));
            Assert.Equal(new List<string> { "a", "乙" }, obj);
        }

        [Fact]
        public void EachMessageKindIsDecodedIntoItsEvent()
        {
            // The peer sends to its own address, so each message comes back to it and is logged
            // under its own ip:port.
            Peer self = new Peer("127.0.0.9");
            try
            {
                string to = self.IP, from = to + ":" + Port;
                byte[] name = Encoding.Unicode.GetBytes("报告.doc");
                //不完整的文件信息被丢弃，之后的信息照常分析
                foreach (Msg kind in new[] { Msg.AskSendFile, Msg.AskSendFileBack, Msg.SendFileData, Msg.ReceiveFileOK, Msg.SendFileStop, Msg.ReceiveFileStop, Msg.SendFileDataBack })
                {
                    // A single byte is too short for any of these file messages; the well-formed
                    // messages sent after them must still be decoded.
                    self.Sender.SendBytes(kind, new byte[] { 1 }, to, Port);
                }
                self.Sender.SendString(Msg.Login, "a|A", to, Port);
                self.Sender.SendString(Msg.LoginBack, "b|B", to, Port);
                self.Sender.SendString(Msg.TxtMessage, "文本", to, Port);
                self.Sender.SendString(Msg.TxtMessageBack, "回复", to, Port);
                self.Sender.SendString(Msg.Logout, "c|C", to, Port);
                // uid 7, then the 8-byte length 20000, then the UTF-16 file name.
                self.Sender.SendBytes(Msg.AskSendFile, Peer.Concat(BitConverter.GetBytes(7), BitConverter.GetBytes(20000L), name), to, Port);
                self.Sender.SendBytes(Msg.AskSendFileBack, Peer.Concat(BitConverter.GetBytes(7), BitConverter.GetBytes(1)), to, Port);
                self.Sender.SendBytes(Msg.SendFileData, Peer.Concat(BitConverter.GetBytes(7), BitConverter.GetBytes(2), new byte[] { 1, 2, 3 }), to, Port);
                self.Sender.SendInt(Msg.ReceiveFileOK, 7, to, Port);
                self.Sender.SendInt(Msg.SendFileStop, 8, to, Port);
                self.Sender.SendInt(Msg.ReceiveFileStop, 9, to, Port);
                self.Sender.SendBytes(Msg.SendFileDataBack, Peer.Concat(BitConverter.GetBytes(7), BitConverter.GetBytes(3)), to, Port);
                // Expected lines follow Peer's argument order: AskSendFile logs uid, length, name,
                // and SendFileData logs the bytes 1, 2, 3 as the Base64 text AQID.
                foreach (string e in new[] {
                    "Login " + from + " a|A", "LoginBack " + from + " b|B", "TxtMessageReceived " + from + " 文本",
                    "TxtMessageBack " + from + " 回复", "Logout " + from + " c|C", "AskSendFile " + from + " 7 20000 报告.doc",
                    "AskSendFileBack " + from + " 7 1", "SendFileData " + from + " 7 2 AQID", "ReceiveFileOK " + from + " 7",
                    "SendFileStop " + from + " 8", "ReceiveFileStop " + from + " 9", "SendFileDataBack " + from + " 7 3" })
                {
                    // Each WaitFor searches the whole log, so the order of arrival is not checked.
                    self.WaitFor(e);
                }
            }
            finally
            {
                // Stops the analyse and deal loops started by the constructor.
                self.Stop();
            }
        }
    }
}
