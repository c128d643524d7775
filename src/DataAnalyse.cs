/*
 * Receives raw datagrams from a UDPSocket, queues them and decodes them on a background worker.
 * The socket's DataReceived callback only enqueues a RawData under _syncObj. The worker loop
 * dequeues under the same lock and passes each item to the virtual Analyse, which subclasses
 * override to decode a datagram and then call OnAnalysed. OnAnalysed raises DataAnalysed on the
 * worker thread, not on the socket or UI thread. Datagrams queue up from construction on, but none
 * is analysed until Start is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Collections;
using System.ComponentModel;

namespace UDPMessager
{
    /// <summary>
    /// 分析好原始数据后的事件
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="data"></param>
    /// <param name="remoteIP"></param>
    public delegate void DataAnalysedEventHandler(Msg msg, Object data, string remoteIP, int remotePort);

    /// <summary>
    /// 数据分析器
    /// </summary>
    public class DataAnalyse
    {
        /// <summary>
        /// 存放原始数据队列
        /// </summary>
        private Queue<RawData> _queueRawData = new Queue<RawData>();
        /// <summary>
        /// 后台线程
        /// </summary>
        private BackgroundWorker _backAnalyse = new BackgroundWorker();
        /// <summary>
        /// 同步锁
        /// </summary>
        private Object _syncObj = new object();
        /// <summary>
        /// 分析好原始数据后事件
        /// </summary>
        public event DataAnalysedEventHandler DataAnalysed;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="udpSocket"></param>
        public DataAnalyse(UDPSocket udpSocket)
        {
            udpSocket.DataReceived += new DataReceivedEventHandler(udpSocket_DataReceived);
            _backAnalyse.DoWork += new DoWorkEventHandler(_backAnalyse_DoWork);
            // Required for Stop, because CancelAsync throws InvalidOperationException when
            // cancellation support is off.
            _backAnalyse.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // RunWorkerAsync throws if the worker is already running, so a second Start is ignored
            // instead.
            if (!_backAnalyse.IsBusy)
            {
                _backAnalyse.RunWorkerAsync(); 
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (_backAnalyse.IsBusy)
            {
                // This only sets CancellationPending. The loop ends after the item it is
                // analysing, and items still queued stay in the queue.
                _backAnalyse.CancelAsync();
            }
        }

        /// <summary>
        /// 后台线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _backAnalyse_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_backAnalyse.CancellationPending)
            {
                RawData rawData = null;
                lock (_syncObj)
                {
                    // The lock is held only for the dequeue, so the socket callback can keep
                    // enqueuing while an item is analysed. An exception thrown by Analyse ends
                    // this loop and with it all further analysis.
                    if (_queueRawData.Count > 0)
                        rawData = _queueRawData.Dequeue();
                }
                if (rawData != null)
                {
                    this.Analyse(rawData);
                }
                else
                {
                    // Pauses when the queue is empty so the loop doesn't spin a core at full load.
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// 将原始数据存入队列
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="remoteEP"></param>
        private void udpSocket_DataReceived(Byte[] data, int offset, int length, System.Net.EndPoint remoteEP)
        {
            lock (_syncObj)
            {
                _queueRawData.Enqueue(new RawData(data, offset, length, remoteEP));
            }
        }

        /// <summary>
        /// 取出数据进行分析
        /// </summary>
        /// <param name="rawData"></param>
        protected virtual void Analyse(RawData rawData)
        {
        }

        /// <summary>
        /// 分析好触发事件
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="remoteIP"></param>
        /// <param name="data"></param>
        protected void OnAnalysed(Msg msg,object data,string remoteIP, int remotePort)
        {
            if (this.DataAnalysed != null)
            {
                this.DataAnalysed(msg, data, remoteIP,remotePort);
            }
        }
    }
}
