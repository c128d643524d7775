/*
 * Second stage of the receive pipeline: subscribes to DataAnalyse.DataAnalysed, wraps each decoded
 * message and its sender in a Data object, queues it under _syncObj and hands it to the virtual
 * Deal on its own background worker. Because handling runs on a separate thread, a slow Deal
 * doesn't hold up decoding in DataAnalyse. Start and Stop behave as in DataAnalyse: Start is
 * ignored while running, and Stop only requests cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace UDPMessager
{
    /// <summary>
    /// 数据处理器
    /// </summary>
    public class DataDeal
    {
        #region fileds...

        /// <summary>
        /// 分析好数据队列
        /// </summary>
        private Queue<Data> _queueData = new Queue<Data>();
       
        /// <summary>
        /// 后台线程
        /// </summary>
        private BackgroundWorker _backDataDeal=new BackgroundWorker();
       
        /// <summary>
        /// 同步锁
        /// </summary>
        private Object _syncObj = new Object();
       
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataAnalyse"></param>
        public DataDeal(DataAnalyse dataAnalyse)
        {
            this._backDataDeal.DoWork += new DoWorkEventHandler(_backDataDeal_DoWork);
            this._backDataDeal.WorkerSupportsCancellation = true;
            // Subscribing here means messages queue from construction on, but Deal sees none until
            // Start runs the worker.
            dataAnalyse.DataAnalysed += new DataAnalysedEventHandler(dataAnalyse_DataAnalysed);
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            if (!this._backDataDeal.IsBusy)
            {
                this._backDataDeal.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (this._backDataDeal.IsBusy)
            {
                this._backDataDeal.CancelAsync();
            }
        }

        /// <summary>
        /// 后台线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _backDataDeal_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!this._backDataDeal.CancellationPending)
            {
                Data data = null;
                lock (this._syncObj)
                {
                    // The item is dequeued under the lock and Deal is called outside it, so the
                    // analyser thread can keep enqueuing. An exception thrown by Deal ends this
                    // loop.
                    if (this._queueData.Count > 0)
                    {
                        data = this._queueData.Dequeue();
                    }
                }
                if (data != null)
                {
                    this.Deal(data);
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// 逻辑分析器分析好数据之后事件
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="data"></param>
        /// <param name="remoteIP"></param>
        private void dataAnalyse_DataAnalysed(Msg msg, object data, string remoteIP, int remotePort)
        {
            lock (this._syncObj)
            {
                // Runs on the DataAnalyse worker thread; only the enqueue needs the lock.
                this._queueData.Enqueue(new Data(msg, data, remoteIP,remotePort));
            }
        }
        /// <summary>
        /// Empty by default, so messages are dropped unless a subclass overrides it.
        /// </summary>
        protected virtual void Deal(Data data)
        {
        }
    }
}
