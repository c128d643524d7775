/*
 * Runs the login form on the UI thread unless another instance already holds the named mutex; in
 * that case it only shows a warning.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace UDPMessager
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool createNew;
            // createNew is false when the named mutex already exists in another process.
            Mutex m = new Mutex(true, "udpMessager", out createNew);
            if (createNew)
            {
                Application.Run(new frmLogin());
            }
            else
            {
                MessageBox.Show("不能同时打开两个程序！");
            } 
        }
    }
}
