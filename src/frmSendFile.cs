/*
 * Sends one file to one peer using stop-and-wait. It first asks with uid, length and name. On
 * acceptance it sends part 1, and each acknowledgement of part n sends part n+1 until the receiver
 * reports completion or stop. Every send form subscribes to the same MyDataDeal, so each callback
 * first filters on remote IP and uid. _state, 0 to 3, and the open file are shared between
 * processor-thread callbacks and the UI thread under _syncObj. End is the only way into states 2
 * and 3 and closes the file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace UDPMessager
{
    /// <summary>
    /// 发送文件窗体：请求对方接收，然后逐个发送 9216 字节的分包，每个分包等对方回复后再发下一个
    /// </summary>
    public partial class frmSendFile : Form
    {
        /// <summary>
        /// Random id for this transfer, taken from the hash of a new Guid; it is carried in every
        /// packet.
        /// </summary>
        private int _uid;
        private long _length;
        /// <summary>
        /// Total number of 9216-byte parts.
        /// </summary>
        private int _part;
        private string _remoteIP;
        private int _remotePort;
        private string _username;
        private string _machinename;
        private string _filename;
        //UDP发送器
        private UDPSender _udpSender;
        //数据处理器
        private MyDataDeal _dataDeal;
        //文件流
        private FileStream _fileStream;
        //二进制读取器
        private BinaryReader _br;
        //状态
        private int _state = 0;//0-等待对方回应，1-正在发送，2-完成，3-拒绝或取消
        //同步锁：状态和文件在数据处理线程和界面线程中都会用到
        private object _syncObj = new object();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="remoteIP"></param>
        /// <param name="remotePort"></param>
        /// <param name="username">接收者用户名</param>
        /// <param name="machinename">接收者机器名</param>
        /// <param name="filename">要发送的文件（完整路径）</param>
        public frmSendFile(string remoteIP, int remotePort, string username, string machinename,
            string filename, UDPSender udpSender, MyDataDeal dataDeal)
        {
            InitializeComponent();

            _uid = Guid.NewGuid().GetHashCode();
            _remoteIP = remoteIP;
            _remotePort = remotePort;
            _username = username;
            _machinename = machinename;
            _filename = filename;
            _udpSender = udpSender;
            _dataDeal = dataDeal;
            // The file stays open from here until End closes it.
            _fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            _br = new BinaryReader(_fileStream);
            _length = _fileStream.Length;
            // Ceiling division: 20000 bytes gives 2 rem 1568, so 3 parts; 18432 gives 2; an empty
            // file gives 0.
            _part = (_length % 9216 == 0) ? (int)(_length / 9216) : (int)(_length / 9216 + 1);

            this._dataDeal.AskSendFileBack += new AskSendFileBackEventHandler(_dataDeal_AskSendFileBack);
            this._dataDeal.SendFileDataBack += new SendFileDataBackEventHandler(_dataDeal_SendFileDataBack);
            this._dataDeal.ReceiveFileOK += new ReceiveFileOKEventHandler(_dataDeal_ReceiveFileOK);
            this._dataDeal.ReceiveFileStop += new ReceiveFileStopEventHandler(_dataDeal_ReceiveFileStop);
        }

        private void frmSendFile_Load(object sender, EventArgs e)
        {
            label1.Text = "接收者：" + _username + "(" + _machinename + ")";
            label4.Text = "文件名称：" + Path.GetFileName(_filename);
            label2.Text = "文件大小：" + frmReceiveFile.GetFileSizeInfo(_length);
            //请求发送文件：uid、文件长度、文件名
            byte[] bName = Encoding.Unicode.GetBytes(Path.GetFileName(_filename));
            // Layout: bytes 0–3 uid, 4–11 length, then the UTF-16 name; "a.txt" gives 10 name
            // bytes, 22 in all.
            byte[] buffer = new byte[12 + bName.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(_uid), 0, buffer, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(_length), 0, buffer, 4, 8);
            Buffer.BlockCopy(bName, 0, buffer, 12, bName.Length);
            _udpSender.SendBytes(Msg.AskSendFile, buffer, _remoteIP, _remotePort);
        }

        /// <summary>
        /// 对方回应是否接收文件：1-接收，开始发送第一个分包；0-拒绝
        /// </summary>
        void _dataDeal_AskSendFileBack(string remoteIP, int remotePort, int result, int uid)
        {
            if (remoteIP != this._remoteIP || uid != this._uid)
            {
                return;
            }
            if (result == 1)
            {
                // Only the first acceptance while waiting starts sending; a duplicate is dropped.
                // SendPart runs inside the lock so End cannot close the file mid-read.
                lock (_syncObj)
                {
                    if (_state != 0)
                    {
                        return;
                    }
                    _state = 1;
                    SendPart(1);
                }
                this.BeginInvoke(new Action(() =>
                {
                    progressBar1.Visible = true;
                    label3.Text = "正在发送...";
                }));
            }
            else if (_state == 0 && End(3))
            {
                this.BeginInvoke(new Action(() => ShowEnd("对方拒绝接收文件")));
            }
        }

        /// <summary>
        /// 对方已收到第 part 个分包：发送下一个。重复的回复会让下一个分包再发一次，丢失的分包就是这样补发的
        /// </summary>
        void _dataDeal_SendFileDataBack(string remoteIP, int remotePort, int uid, int part)
        {
            if (remoteIP != this._remoteIP || uid != this._uid)
            {
                return;
            }
            lock (_syncObj)
            {
                if (_state != 1)
                {
                    return;
                }
                // The last part's acknowledgement sends nothing more, and the form waits for
                // ReceiveFileOK.
                if (part < _part)
                {
                    SendPart(part + 1);
                }
            }
            // For part 2 of 20000 bytes: sent = 18432, shown as 92%; the last part is capped at
            // the length. Math.Max avoids dividing by zero for an empty file.
            long sent = Math.Min((long)part * 9216, _length);
            this.BeginInvoke(new Action(() =>
            {
                // Rechecked on the UI thread so a queued update arriving after ShowEnd does not
                // overwrite the end message.
                if (_state != 1)
                {
                    return;
                }
                progressBar1.Value = (int)(sent * 100 / Math.Max(_length, 1));
                label3.Text = "正在发送...(" + frmReceiveFile.GetFileSizeInfo(sent) + "/" + frmReceiveFile.GetFileSizeInfo(_length) + ")";
            }));
        }

        /// <summary>
        /// 对方接收文件完毕
        /// </summary>
        void _dataDeal_ReceiveFileOK(string remoteIP, int remotePort, int uid)
        {
            if (remoteIP == this._remoteIP && uid == this._uid && _state == 1 && End(2))
            {
                this.BeginInvoke(new Action(() => ShowEnd("文件发送完毕")));
            }
        }

        /// <summary>
        /// 对方中止接收文件
        /// </summary>
        void _dataDeal_ReceiveFileStop(string remoteIP, int remotePort, int uid)
        {
            if (remoteIP == this._remoteIP && uid == this._uid && End(3))
            {
                this.BeginInvoke(new Action(() => ShowEnd("对方已取消接收文件")));
            }
        }

        /// <summary>
        /// 发送第 part 个分包（从1开始）：uid、part、文件中的第 part 段 9216 字节
        /// </summary>
        private void SendPart(int part)
        {
            // Seeking by part number lets any part be resent; for an empty file part 1 carries an
            // 8-byte header only.
            _fileStream.Seek((long)(part - 1) * 9216, SeekOrigin.Begin);
            byte[] data = _br.ReadBytes(9216);
            // Layout: uid, part number, then up to 9216 data bytes, so at most 9224 bytes.
            byte[] buffer = new byte[8 + data.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(_uid), 0, buffer, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(part), 0, buffer, 4, 4);
            Buffer.BlockCopy(data, 0, buffer, 8, data.Length);
            _udpSender.SendBytes(Msg.SendFileData, buffer, _remoteIP, _remotePort);
        }

        /// <summary>
        /// 结束发送（2-完成，3-拒绝或取消）并关闭文件，已经结束时返回false
        /// </summary>
        private bool End(int state)
        {
            lock (_syncObj)
            {
                // States 2 and 3 are final, so only the first End succeeds and its follow-up runs
                // once.
                if (_state > 1)
                {
                    return false;
                }
                _state = state;
                // Closing the BinaryReader also closes the FileStream beneath it.
                _br.Close();
            }
            return true;
        }

        /// <summary>
        /// 显示结束的原因
        /// </summary>
        private void ShowEnd(string text)
        {
            label3.Text = text;
            progressBar1.Visible = false;
            button1.Text = "关闭";
        }

        /// <summary>
        /// 取消，结束后关闭
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // The same button cancels a running transfer; once it has ended, it closes the form.
            if (!Cancel())
            {
                this.Close();
            }
        }

        private void frmSendFile_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing mid-transfer still tells the peer to stop; after the end it sends nothing.
            Cancel();
        }

        /// <summary>
        /// 等待回应或正在发送时取消：通知对方中止
        /// </summary>
        private bool Cancel()
        {
            if (!End(3))
            {
                return false;
            }
            // The stop message is just the 4-byte uid.
            _udpSender.SendBytes(Msg.SendFileStop, BitConverter.GetBytes(_uid), _remoteIP, _remotePort);
            ShowEnd("已取消发送文件");
            return true;
        }
    }
}
