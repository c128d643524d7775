using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UDPMessager.Tests
{
    public class FileTests
    {
        /// <summary>
        /// One Peer shared by every test in the process; tests add and remove their own handlers on
        /// it.
        /// </summary>
        private static readonly Peer Bob = Peer.Remote;
        private static readonly int Port = Peer.Port;

        [Fact]
        public void SendFileArrivesIntactAndRefusalAndCancelsReachTheOtherSide()
        {
            // A bare Peer rather than a logged-in frmMain: the send form is given its Sender and
            // Deal directly.
            Peer alice = new Peer("127.0.0.5");
            string from = alice.IP + ":" + Port;
            string path = Path.GetTempFileName();
            // 28648 bytes, which at the receiver's 9216 bytes per part is three full parts plus a
            // 1000-byte tail, so four parts in all.
            byte[] content = new byte[9216 * 3 + 1000];
            // A fixed seed keeps the content the same on every run.
            new Random(1).NextBytes(content);
            File.WriteAllBytes(path, content);
            //接收端：按顺序写入分包并回复；第2个分包第一次到达时当作丢失，重复上一个回复
            MemoryStream received = new MemoryStream();
            // Zero until Bob accepts the first request, so parts of any other uid, including the
            // later transfers in this test, get no reply from this handler.
            int acceptedUid = 0;
            bool lost = false;
            SendFileDataEventHandler receive = (ip, port, data, uid, part) =>
            {
                if (uid != acceptedUid)
                {
                    return;
                }
                // The first arrival of part 2 is neither written nor acked; part is rewound to 1
                // so the reply repeats the ack for part 1, and the sender has to send part 2
                // again.
                if (part == 2 && !lost)
                {
                    lost = true;
                    part = 1;
                }
                else if (received.Length == (long)(part - 1) * 9216)
                {
                    // A part is written only when it lands at its offset, e.g. part 3 only when
                    // 18432 bytes are already held, so a repeated part is acked but not written
                    // twice.
                    received.Write(data, 0, data.Length);
                }
                // The ack payload is the 4-byte uid followed by the 4-byte part number.
                Bob.Sender.SendBytes(Msg.SendFileDataBack, Peer.Concat(BitConverter.GetBytes(uid), BitConverter.GetBytes(part)), ip, port);
                // Once all 28648 bytes are held, each further ack is followed by ReceiveFileOK.
                if (received.Length == content.Length)
                {
                    Bob.Sender.SendInt(Msg.ReceiveFileOK, uid, ip, port);
                }
            };
            Bob.Deal.SendFileData += receive;
            try
            {
                frmSendFile send = Open(alice, path, 1);
                acceptedUid = AskedUid(from, content.Length, Path.GetFileName(path));
                // The reply payload is uid then result; result 1 accepts.
                Reply(Msg.AskSendFileBack, acceptedUid, 1);
                WaitForStatus(send, "文件发送完毕");
                // The loss path must have run for the received bytes to still match.
                Assert.True(lost);
                Assert.Equal(content, received.ToArray());
                send.Close();

                send = Open(alice, path, 2);
                // Result 0 refuses the second request.
                Reply(Msg.AskSendFileBack, AskedUid(from, content.Length, Path.GetFileName(path)), 0);
                WaitForStatus(send, "对方拒绝接收文件");
                send.Close();

                send = Open(alice, path, 3);
                int uid = AskedUid(from, content.Length, Path.GetFileName(path));
                Reply(Msg.AskSendFileBack, uid, 1);
                // The prefix ends in a space so part 1 matches exactly and not 10 or 11; since
                // this handler ignores the new uid, Bob sends no ack before stopping the transfer.
                Peer.Until(() => Bob.Events("SendFileData " + from + " " + uid + " 1 ").Length == 1);
                Bob.Sender.SendInt(Msg.ReceiveFileStop, uid, alice.IP, Port);
                WaitForStatus(send, "对方已取消接收文件");
                send.Close();

                send = Open(alice, path, 4);
                uid = AskedUid(from, content.Length, Path.GetFileName(path));
                // Clicked before Bob answers, button1 cancels the request and then turns into the
                // close button; the second click closes the form.
                Button button = (Button)Peer.Find(send, "button1");
                button.PerformClick();
                Bob.WaitFor("SendFileStop " + from + " " + uid);
                Assert.Equal("已取消发送文件", Peer.Find(send, "label3").Text);
                Assert.Equal("关闭", button.Text);
                button.PerformClick();
                Assert.True(send.IsDisposed);
            }
            finally
            {
                // Detached so the shared Bob stops acking once this test ends.
                Bob.Deal.SendFileData -= receive;
                alice.Stop();
                File.Delete(path);
            }

            //对 alice 的回复
            void Reply(Msg msg, int uid, int result)
            {
                Bob.Sender.SendBytes(msg, Peer.Concat(BitConverter.GetBytes(uid), BitConverter.GetBytes(result)), alice.IP, Port);
            }
        }

        [Fact]
        public void ReceiveFileRefusalSendersStopAndClosingMidwayReachTheOtherSide()
        {
            frmMain alice = Peer.Login("127.0.0.6");
            try
            {
                string aliceIP = "127.0.0.6";
                // LoginBack puts Bob in alice's list, which lets the receive form show his name
                // and machine.
                Bob.Sender.SendString(Msg.LoginBack, "bob|BOBPC", aliceIP, Port);
                Peer.Until(() => ((ListView)Peer.Find(alice, "listView1")).Items.Count == 1);

                frmReceiveFile receive = Ask(aliceIP, 11);
                Assert.Equal("发送者：bob(BOBPC)", Peer.Find(receive, "label1").Text);
                ((Button)Peer.Find(receive, "button1")).PerformClick();
                // Refusing makes alice answer uid 11 with result 0.
                Bob.WaitFor("AskSendFileBack " + aliceIP + ":" + Port + " 11 0");
                receive.Close();

                receive = Ask(aliceIP, 12);
                // Here Bob, as the sender, stops transfer 12.
                Bob.Sender.SendInt(Msg.SendFileStop, 12, aliceIP, Port);
                Peer.Until(() => Peer.Find(receive, "label3").Text == "对方已中止发送文件");
                Assert.Equal("关闭", Peer.Find(receive, "button1").Text);
                receive.Close();

                //接收中关闭窗体：通知对方，之后不再发送接收回复
                receive = Ask(aliceIP, 13);
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                // Accepting answers result 1 and saves into path.
                Accept(receive, path);
                Bob.WaitFor("AskSendFileBack " + aliceIP + ":" + Port + " 13 1");
                // One full part 1 of 9216 zero bytes, which alice acks and writes to path.
                Bob.Sender.SendBytes(Msg.SendFileData, Peer.Concat(BitConverter.GetBytes(13), BitConverter.GetBytes(1), new byte[9216]), aliceIP, Port);
                Bob.WaitFor("SendFileDataBack " + aliceIP + ":" + Port + " 13 1");
                receive.Close();
                Bob.WaitFor("ReceiveFileStop " + aliceIP + ":" + Port + " 13");
                // Messages are pumped for three more seconds so a late ack for uid 13 would be
                // logged and fail the Single check.
                DateTime end = DateTime.Now.AddSeconds(3);
                Peer.Until(() => DateTime.Now > end);
                Assert.Single(Bob.Events("SendFileDataBack " + aliceIP + ":" + Port + " 13 "));
                // The one part received before closing stays on disk.
                Assert.Equal(9216, new FileInfo(path).Length);
                File.Delete(path);
            }
            finally
            {
                alice.Close();
            }
        }

        /// <summary>
        /// 像 frmMain 一样打开发送文件窗体，等待接收端收到第 n 个请求
        /// </summary>
        private static frmSendFile Open(Peer alice, string path, int n)
        {
            frmSendFile send = new frmSendFile(Bob.IP, Port, "bob", "BOBPC", path, alice.Sender, alice.Deal);
            send.Show();
            // Counts every AskSendFile Bob has logged from alice's address, so n is the running
            // number of requests; no other test here uses 127.0.0.5.
            Peer.Until(() => Bob.Events("AskSendFile " + alice.IP + ":" + Port).Length == n);
            return send;
        }

        /// <summary>
        /// 最后一个发送文件请求的uid，并检查文件长度和文件名
        /// </summary>
        private static int AskedUid(string from, long length, string name)
        {
            // A logged line is kind, ip:port, uid, length and name separated by spaces, so index 2
            // is the uid and the items from 3 on are the length and the name.
            string[] ask = Bob.Events("AskSendFile " + from).Last().Split(' ');
            Assert.Equal(new[] { length.ToString(), name }, ask.Skip(3));
            return int.Parse(ask[2]);
        }

        private static void WaitForStatus(Form form, string status)
        {
            // label3 holds the status text, and button1 turns into the close button once the
            // transfer ends either way.
            Peer.Until(() => Peer.Find(form, "label3").Text == status);
            Assert.Equal("关闭", Peer.Find(form, "button1").Text);
        }

        /// <summary>
        /// 像用户一样点“接收”，在（Mono 的）保存对话框中填入 path 并保存
        /// </summary>
        private static void Accept(frmReceiveFile receive, string path)
        {
            // The click on button2 opens a modal save dialog and returns only after it closes, so
            // this timer acts from inside the dialog's message loop; it stops before acting so it
            // fires once, then replaces the suggested name a.txt from Ask with path and presses
            // Save.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Save As");
                if (dialog != null)
                {
                    timer.Stop();
                    dialog.Controls.OfType<ComboBox>().Single(c => c.Text == "a.txt").Text = path;
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                }
            };
            timer.Start();
            ((Button)Peer.Find(receive, "button2")).PerformClick();
            // Reached only after the dialog has closed and the click has returned.
            timer.Dispose();
        }

        /// <summary>
        /// bob 请求发送文件给 alice，返回 frmMain 打开的接收文件窗体
        /// </summary>
        private static frmReceiveFile Ask(string aliceIP, int uid)
        {
            // Payload is the 4-byte uid, the 8-byte length 20000 and the UTF-16 name a.txt.
            Bob.Sender.SendBytes(Msg.AskSendFile, Peer.Concat(BitConverter.GetBytes(uid), BitConverter.GetBytes(20000L),
                System.Text.Encoding.Unicode.GetBytes("a.txt")), aliceIP, Port);
            // Single needs exactly one receive form, so each caller closes the previous one before
            // asking again.
            Peer.Until(() => Application.OpenForms.OfType<frmReceiveFile>().Count() == 1);
            return Application.OpenForms.OfType<frmReceiveFile>().Single();
        }
    }
}
