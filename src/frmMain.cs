/*
 * Keeps the online-user list and the message log, driven by events from MyDataDeal. Every handler
 * wraps its list and text-box work in BeginInvoke, so that work runs on the window's own thread.
 * Each user row is keyed by "IP:port" in its Name, holds the port in Tag and the IP in the third
 * column. Send, reply and file actions read the address back from those places. Closing the window
 * broadcasts logout, then stops the analyser and the processor.
 */
using System;
using System.Windows.Forms;
using UDPMessager.Properties;

namespace UDPMessager
{
    /// <summary>
    /// 主窗体：在线用户列表和文本信息
    /// </summary>
    public partial class frmMain : Form
    {
        //登录信息：用户名|机器名
        private string _loginInfo;
        //UDP发送器
        private UDPSender _udpSender;
        //数据分析器
        private MyDataAnalyse _dataAnalyse;
        //数据处理器
        private MyDataDeal _dataDeal;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="loginInfo">用户名|机器名</param>
        /// <param name="udpSender"></param>
        /// <param name="dataAnalyse"></param>
        /// <param name="dataDeal"></param>
        public frmMain(string loginInfo, UDPSender udpSender, MyDataAnalyse dataAnalyse, MyDataDeal dataDeal)
        {
            InitializeComponent();

            _loginInfo = loginInfo;
            _udpSender = udpSender;
            _dataAnalyse = dataAnalyse;
            _dataDeal = dataDeal;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // For example, "alice|PC1" becomes "UDPMessager - alice@PC1"; every bar is replaced.
            this.Text = "UDPMessager - " + _loginInfo.Replace("|", "@");
            // Handlers are attached on Load rather than in the constructor; frmLogin delays its
            // login broadcast until after Show for this reason.
            this._dataDeal.Login += new LoginEventHandler(_dataDeal_Login);
            this._dataDeal.LoginBack += new LoginBackEventHandler(_dataDeal_LoginBack);
            this._dataDeal.Logout += new LogoutEventHandler(_dataDeal_Logout);
            this._dataDeal.TxtMessageReceived += new TxtMessageReceivedEventHandler(_dataDeal_TxtMessageReceived);
            this._dataDeal.TxtMessageBack += new TxtMessageBackEventHandler(_dataDeal_TxtMessageBack);
            this._dataDeal.AskSendFile += new AskSendFileEventHandler(_dataDeal_AskSendFile);
        }

        /// <summary>
        /// 对方登录：加入列表并回应
        /// </summary>
        void _dataDeal_Login(string remoteIP, int remotePort, string remoteName)
        {
            // Replies straight to the newcomer with our own login info so it can list us too; this
            // is sent at once, while the list update is only queued.
            _udpSender.SendString(Msg.LoginBack, _loginInfo, remoteIP, remotePort);
            this.BeginInvoke(new Action(() => AddUser(remoteIP, remotePort, remoteName)));
        }

        /// <summary>
        /// 对方回应登录：加入列表
        /// </summary>
        void _dataDeal_LoginBack(string remoteIP, int remotePort, string remoteName)
        {
            this.BeginInvoke(new Action(() => AddUser(remoteIP, remotePort, remoteName)));
        }

        /// <summary>
        /// 对方退出：移出列表
        /// </summary>
        void _dataDeal_Logout(string remoteIP, int remotePort, string remoteName)
        {
            // The key is the same IP:port built in AddUser; an unknown key removes nothing.
            this.BeginInvoke(new Action(() => listView1.Items.RemoveByKey(remoteIP + ":" + remotePort)));
        }

        /// <summary>
        /// 收到文本信息：显示并回复
        /// </summary>
        void _dataDeal_TxtMessageReceived(string remoteIP, int remotePort, string txtMsg)
        {
            // The text itself is sent back as the acknowledgement, and the sender shows it as
            // received.
            _udpSender.SendString(Msg.TxtMessageBack, txtMsg, remoteIP, remotePort);
            this.BeginInvoke(new Action(() => AddMessage(GetUserName(remoteIP, remotePort) + " 说：" + txtMsg)));
        }

        /// <summary>
        /// 对方已收到文本信息
        /// </summary>
        void _dataDeal_TxtMessageBack(string remoteIP, int remotePort, string txtMsgBack)
        {
            this.BeginInvoke(new Action(() => AddMessage(GetUserName(remoteIP, remotePort) + " 已收到：" + txtMsgBack)));
        }

        /// <summary>
        /// 对方请求发送文件：打开接收文件窗体
        /// </summary>
        void _dataDeal_AskSendFile(string remoteIP, int remotePort, string filename, long length, int uid)
        {
            this.BeginInvoke(new Action(() =>
            {
                // The lookup runs inside BeginInvoke because it reads the list; an unlisted sender
                // gets its IP as the name and an empty machine name.
                ListViewItem item = FindUser(remoteIP, remotePort);
                new frmReceiveFile(uid, length, remoteIP, remotePort,
                    GetUserName(remoteIP, remotePort), item == null ? "" : item.SubItems[1].Text,
                    filename, _udpSender, _dataDeal).Show();
            }));
        }

        /// <summary>
        /// 加入在线用户列表，以IP和端口为键
        /// </summary>
        /// <param name="remoteName">用户名|机器名</param>
        private void AddUser(string remoteIP, int remotePort, string remoteName)
        {
            // "bob|PC-2" gives i = 3, name "bob", machine "PC-2"; with no bar, i = -1 and both
            // columns show the whole string.
            int i = remoteName.LastIndexOf('|');
            ListViewItem item = new ListViewItem(new string[] {
                i < 0 ? remoteName : remoteName.Substring(0, i), remoteName.Substring(i + 1), remoteIP });
            item.Name = remoteIP + ":" + remotePort;
            // Stored boxed, and unboxed with (int) when sending text or a file.
            item.Tag = remotePort;
            // Removing any row with the same key first means a repeated Login or LoginBack from
            // one endpoint replaces its row instead of adding a duplicate.
            listView1.Items.RemoveByKey(item.Name);
            listView1.Items.Add(item);
        }

        /// <summary>
        /// 得到列表中的用户名，不在列表中时为IP
        /// </summary>
        private string GetUserName(string remoteIP, int remotePort)
        {
            ListViewItem item = FindUser(remoteIP, remotePort);
            return item == null ? remoteIP : item.Text;
        }

        /// <summary>
        /// 按IP和端口查找在线用户，不在列表中时为null
        /// </summary>
        private ListViewItem FindUser(string remoteIP, int remotePort)
        {
            ListViewItem[] items = listView1.Items.Find(remoteIP + ":" + remotePort, false);
            // Find with false matches the Name key only, not subitem text.
            return items.Length > 0 ? items[0] : null;
        }

        /// <summary>
        /// 在信息区显示一行
        /// </summary>
        private void AddMessage(string text)
        {
            // AppendText also scrolls the log to the new line.
            textBox1.AppendText(DateTime.Now.ToLongTimeString() + " " + text + Environment.NewLine);
        }

        /// <summary>
        /// 发送文本信息给选中的用户
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ListViewItem item = GetSelectedUser();
            string txtMsg = textBox2.Text;
            // Whitespace-only input is ignored, but the untrimmed text is what gets sent and
            // shown.
            if (item == null || txtMsg.Trim() == "")
            {
                return;
            }
            _udpSender.SendString(Msg.TxtMessage, txtMsg, item.SubItems[2].Text, (int)item.Tag);
            AddMessage("我对 " + item.Text + " 说：" + txtMsg);
            // The input is cleared only after the send call returns.
            textBox2.Clear();
        }

        /// <summary>
        /// 选择文件发送给选中的用户
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            ListViewItem item = GetSelectedUser();
            if (item == null)
            {
                return;
            }
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // frmSendFile opens the file in its constructor, so an unreadable file throws
                    // here rather than in the new window.
                    new frmSendFile(item.SubItems[2].Text, (int)item.Tag, item.Text, item.SubItems[1].Text,
                        ofd.FileName, _udpSender, _dataDeal).Show();
                }
            }
        }

        /// <summary>
        /// 得到选中的用户，没有选中时提示
        /// </summary>
        private ListViewItem GetSelectedUser()
        {
            // MultiSelect is off, so at most one row can be selected.
            if (listView1.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选择一个在线用户！");
                return null;
            }
            return listView1.SelectedItems[0];
        }

        /// <summary>
        /// 关闭：广播退出信息，停止数据分析器和数据处理器
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Goes to the same broadcast address and port used for login, and is sent before the
            // analyser and processor are stopped.
            _udpSender.SendString(Msg.Logout, _loginInfo, Settings.Default.BroadcastIP, Settings.Default.Port);
            _dataAnalyse.Stop();
            _dataDeal.Stop();
        }
    }
}
