/*
 * Takes a user name and a local IPv4 address, then builds the UDP pipeline on that address and
 * hands it to the main window. On login it creates the socket, then the analyser that reads it and
 * the processor fed by the analyser, plus a sender on the same socket, and starts both readers.
 * Only after the main window is shown, and has attached its event handlers, is the login
 * broadcast.
 */
using System;
using System.Net;
using System.Windows.Forms;
using UDPMessager.Properties;

namespace UDPMessager
{
    /// <summary>
    /// 登录窗体
    /// </summary>
    public partial class frmLogin : Form
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public frmLogin()
        {
            InitializeComponent();
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            // Pre-fills the name with the Windows account name.
            textBox1.Text = Environment.UserName;
            foreach (IPAddress ip in AppData.IPList)
            {
                comboBox1.Items.Add(ip.ToString());
            }
            // With no IPv4 address nothing is selected, and comboBox1.Text stays empty until the
            // user types one.
            if (comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 登录：绑定本地IP，启动数据分析器和数据处理器，广播登录信息，打开主窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            string userName = textBox1.Text.Trim();
            // Trimming means a name of only spaces is rejected too.
            if (userName == "")
            {
                MessageBox.Show("请输入用户名！");
                return;
            }
            int port = Settings.Default.Port;
            UDPSocket udpSocket;
            try
            {
                // Uses the combo text, so a typed address is accepted as well as a listed one.
                udpSocket = new UDPSocket(comboBox1.Text.Trim(), port, port);
            }
            catch (Exception ex)
            {
                // Any failure to create the socket keeps the login form open so another address
                // can be tried.
                MessageBox.Show("不能绑定到本机IP " + comboBox1.Text + "：" + ex.Message);
                return;
            }
            MyDataAnalyse dataAnalyse = new MyDataAnalyse(udpSocket);
            MyDataDeal dataDeal = new MyDataDeal(dataAnalyse);
            UDPSender udpSender = new UDPSender(udpSocket);
            dataAnalyse.Start();
            dataDeal.Start();
            //登录信息：用户名|机器名
            string loginInfo = userName + "|" + Environment.MachineName;
            frmMain frm = new frmMain(loginInfo, udpSender, dataAnalyse, dataDeal);
            // This form is only hidden, so closing the main window must close it as well.
            frm.FormClosed += delegate { this.Close(); };
            this.Hide();
            frm.Show();
            // Sent after Show, because frmMain attaches its Login and LoginBack handlers in its
            // Load event, so replies from peers are not missed.
            udpSender.SendString(Msg.Login, loginInfo, Settings.Default.BroadcastIP, port);
        }
    }
}
