/*
 * Dialog for one incoming file transfer. The user accepts or refuses, the chosen file is written
 * part by part as SendFileData messages arrive, and acknowledgements go back through UDPSender. It
 * listens to the shared MyDataDeal events, which fire on a background thread, filters them by
 * sender IP and uid, and marshals control updates to the UI thread with BeginInvoke. _state drives
 * the buttons, closing and the incoming handlers, and only state 1 has an open writer. A UI timer
 * re-sends the last acknowledgement when data stops arriving.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace UDPMessager
{
    public partial class frmReceiveFile : Form
    {
        /// <summary>
        /// _uid and _remoteIP together pick out this transfer, because every open form receives all
        /// file events from MyDataDeal.
        /// </summary>
        private int _uid;
        private long _length;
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
        //二进制写入器
        private BinaryWriter _bw;
        //当前分包数
        private int _currentpart = 0;
        //已经接收的大小
        private long _received = 0;
        //状态
        private int _state = 0;//0-未开始，1-正在接收，2-完成，3-取消

        //最后一次接收数据的时间
        private DateTime _lastReceivedTime;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread.
        /// </summary>
        Timer timer = new Timer();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="length"></param>
        /// <param name="remoteIP"></param>
        /// <param name="username"></param>
        public frmReceiveFile(int uid, long length, string remoteIP,int remotePort, 
            string username,
            string machinename,string filename,UDPSender udpSender, MyDataDeal dataDeal)
        {
            InitializeComponent();

            _uid = uid;
            _length = length;
            _remoteIP = remoteIP;
            _remotePort = remotePort;
            _username = username;
            _machinename = machinename;
            _filename = filename;
            _udpSender = udpSender;
            _dataDeal = dataDeal;
            // The number of 9216-byte parts, rounded up. For example, 20000 bytes gives 2 full
            // parts plus 1568 bytes, so 3; 18432 bytes gives exactly 2.
            _part = (_length % 9216 == 0) ? (int)(_length / 9216) : (int)(_length / 9216 + 1);

            this._dataDeal.SendFileData += new SendFileDataEventHandler(_dataDeal_SendFileData);
            this._dataDeal.SendFileStop += new SendFileStopEventHandler(_dataDeal_SendFileStop);
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            // The timer stays stopped until the user accepts in button2_Click.
            timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Ticks every 500 ms but acts only after more than 2 s without an accepted part or a
            // resend. Before the first part, _lastReceivedTime still holds DateTime.MinValue, so
            // the first tick after accepting re-sends an acknowledgement of 0 parts.
            if ((DateTime.Now - _lastReceivedTime).TotalMilliseconds > 2000)
            {
                _udpSender.SendBytes(Msg.SendFileDataBack, GetSendFileBackInfo(), _remoteIP,_remotePort);
                _lastReceivedTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 对方中止发送文件
        /// </summary>
        /// <param name="remoteIP"></param>
        /// <param name="uid"></param>
        void _dataDeal_SendFileStop(string remoteIP,int remotePort, int uid)
        {
            // Stop messages for other transfers or senders are ignored.
            if (remoteIP != this._remoteIP || uid != this._uid)
            {
                return;
            }
            // In state 1 the writer is open and is closed here. In state 0 nothing was opened, and
            // in states 2 and 3 the message is ignored.
            if (_state == 1 || _state == 0)
            {
                timer.Stop();
                if (this._state == 1)
                {
                    this._bw.Close();
                }
                // This handler runs on the MyDataDeal worker thread, so the controls are updated
                // through BeginInvoke on the UI thread.
                this.BeginInvoke(new Action(() =>
                {
                    this.label3.Text = "对方已中止发送文件";
                    this.progressBar1.Visible = false;
                    this._state = 3;
                    this.button1.Text = "关闭";
                    this.button2.Visible = false;
                }));
            }
        }

        /// <summary>
        /// 接收文件数据
        /// </summary>
        /// <param name="remoteIP"></param>
        /// <param name="data"></param>
        /// <param name="uid"></param>
        /// <param name="part"></param>
        void _dataDeal_SendFileData(string remoteIP, int remotePort, byte[] data, int uid, int part)
        {
            if (remoteIP != this._remoteIP || uid != this._uid)
            {
                return;
            }
            if (this._state != 1)
                return;
            // Only the next part in sequence is written. _currentpart starts at 0, so part 1 comes
            // first, and repeated or skipped parts are dropped without any reply.
            if (this._currentpart + 1 == part)
            {
                this._received += data.Length;
                this._bw.Write(data, 0, data.Length);
                this._currentpart++;
                _lastReceivedTime = DateTime.Now;
                // Acknowledges with the uid and the number of parts written, the layout
                // MyDataAnalyse decodes as SendFileDataBack.
                _udpSender.SendBytes(Msg.SendFileDataBack, GetSendFileBackInfo(), this._remoteIP, _remotePort );
                // Completion is detected when the byte count reaches the announced length, not by
                // counting parts.
                if (this._received == this._length)
                {
                    _udpSender.SendBytes(Msg.ReceiveFileOK, BitConverter.GetBytes(this._uid), this._remoteIP,_remotePort);
                    timer.Stop();
                    this._bw.Close();
                }
                this.BeginInvoke(new Action(() =>
                    {
                        // The percentage of bytes received; for example, 4608 of 9216 gives 50.
                        // Math.Max keeps the divisor at least 1.
                        progressBar1.Value = (int)((double)_received / Math.Max(_length, 1) * 100);
                        label3.Text = "正在接收...(" + GetFileSizeInfo(_received) + "/" + GetFileSizeInfo(_length) + ")";
                        if (_received == _length)
                        {
                            // Setting state 2 here, on the UI thread, means a later close sends
                            // nothing.
                            _state = 2;
                            progressBar1.Visible = false;
                            button1.Text = "关闭";
                            label3.Text = "文件接收完毕";
                            if (this.checkBox1.Checked)
                            {
                                this.Close();
                            }
                        }
                        Application.DoEvents();
                    }));
            }
        }


        private void button2_Click(object sender, EventArgs e)
        {
            if (_state == 0)
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.AddExtension = true;
                    // The default extension is the text after the last dot, for example pdf for
                    // report.pdf. With no dot, LastIndexOf gives -1 and the whole name is used.
                    sfd.DefaultExt = _filename.Substring(_filename.LastIndexOf('.') + 1);
                    sfd.FileName = _filename;
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // FileMode.Create overwrites an existing file. If opening fails, the
                            // method returns with the state still 0, so the user can try again or
                            // refuse.
                            _fileStream = new FileStream(sfd.FileName, FileMode.Create);
                            _bw = new BinaryWriter(_fileStream);
                        }
                        catch
                        {
                            return;
                        }
                        this._state = 1;
                        this.progressBar1.Visible = true;
                        this.label3.Text = "正在接收...";
                        this.button2.Visible = false;
                        this.button1.Text = "取消";
                        // The resend timer starts before the acceptance reply (result 1) is sent.
                        this.timer.Start();
                        //发送消息
                      this._udpSender.SendBytes(Msg.AskSendFileBack, GetReplyResult(1),_remoteIP,_remotePort);
                    }
                }

            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Refusing in state 0 sends AskSendFileBack with result 0. Cancelling in state 1
            // closes the file and sends ReceiveFileStop with the uid. In states 2 and 3 the button
            // just closes the form.
            if (_state == 0)
            {
                _state = 3;
                label3.Text = "已拒绝接收文件";
                button2.Visible = false;
                button1.Text = "关闭";
                _udpSender.SendBytes(Msg.AskSendFileBack,GetReplyResult(0),_remoteIP,_remotePort);
            }
            else if (_state == 1)
            {
                _state = 3;
                label3.Text = "已取消接收文件";
                button1.Text = "关闭";
                timer.Stop();
                _bw.Close();
                progressBar1.Visible = false;
                _udpSender.SendBytes(Msg.ReceiveFileStop, BitConverter.GetBytes(_uid), _remoteIP,_remotePort);
            }
            else if (_state == 2)
            {
                this.Close();
            }
            else
            {
                this.Close();
            }
        }

        private void frmReceiveFile_Load(object sender, EventArgs e)
        {
            label1.Text = "发送者：" + _username + "(" + _machinename + ")";
            label4.Text = "文件名称：" + _filename;
            label2.Text = "文件大小：" + GetFileSizeInfo(_length);
        }

        /// <summary>
        /// 得到是否同意接受文件的回复信息
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private byte[] GetReplyResult(int result)
        {
            // Eight bytes, uid first and then result, matching the AskSendFileBack layout that
            // MyDataAnalyse reads after the type byte.
            byte[] bResult = BitConverter.GetBytes(result);
            byte[] bUID = BitConverter.GetBytes(this._uid);
            byte[] buffer = new byte[bResult.Length + bUID.Length];
            Buffer.BlockCopy(bUID, 0, buffer, 0, bUID.Length);
            Buffer.BlockCopy(bResult, 0, buffer, bUID.Length, bResult.Length);
            return buffer;
        }

        /// <summary>
        /// 获得发送文件返回信息
        /// </summary>
        private byte[] GetSendFileBackInfo()
        {
            // Eight bytes: the uid, then the count of parts written so far, read back as
            // SendFileDataBack.
            byte[] b0 = BitConverter.GetBytes(_uid);
            byte[] b1 = BitConverter.GetBytes(_currentpart);
            byte[] b2 = new byte[b0.Length + b1.Length];
            Buffer.BlockCopy(b0, 0, b2, 0, b0.Length);
            Buffer.BlockCopy(b1, 0, b2, b0.Length, b1.Length);
            return b2;
        }
        private void frmReceiveFile_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window refuses the file in state 0 and cancels it in state 1, sending
            // the same messages as button1. Once the first block sets state 3, the second block
            // does not run.
            if (_state == 0)
            {
                _state = 3;
                label3.Text = "已拒绝接收文件";
                button2.Visible = false;
                button1.Text = "关闭";
                _udpSender.SendBytes(Msg.AskSendFileBack, GetReplyResult(0), _remoteIP,_remotePort);
            }
            if (_state == 1)
            {
                _state = 3;
                timer.Stop();
                _bw.Close();
                label3.Text = "已取消接收文件";
                button1.Text = "关闭";
                progressBar1.Visible = false;
                _udpSender.SendBytes(Msg.ReceiveFileStop, BitConverter.GetBytes(_uid), _remoteIP,_remotePort);
            }
        }

        /// <summary>
        /// 转换文件大小到可读的字符串形式
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static string GetFileSizeInfo(long length)
        {
            // The thresholds are 1024, 1024² and 1024³ bytes. For example, 1536 gives 1.5 KB and
            // 5242880 gives 5 MB, and anything from 1024³ up returns a fixed text.
            if (length < 1024)
            {
                return length.ToString() + " Byte";
            }
            else if (1024 <= length && length < 1048576)
            {
                return Math.Round((double)length / 1024, 2).ToString() + " KB";
            }
            else if (1048576 <= length && length < 1073741824)
            {
                return Math.Round((double)length / 1048576, 2).ToString() + " MB";
            }
            else
            {
                return "太大";
            }
        }
    }
}
