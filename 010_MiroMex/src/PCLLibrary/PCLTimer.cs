using MiroMex.Core;
using MiroMex.Utility;
using System;
using System.Threading.Tasks;

namespace MiroMex.PCLLibrary
{
    /// <summary>
    /// 指定された間隔でメソッドが呼ばれるTimer
    /// </summary>
    public sealed class PCLTimer : FENREVIAClassBase
    {
        public enum Status
        {
            Stop,
            Run
        }

        /// <summary>
        /// 指定する呼び出し間隔(ms)
        /// </summary>
        public int Interval
        {
            get;
            set;
        }

        /// <summary>
        /// 指定間隔で呼ばれるメソッドを登録
        /// </summary>
        public Action ElapsedAction
        {
            get;
            set;
        }

        /// <summary>
        /// Timer開始
        /// </summary>
        private bool m_isStarted;
        /// <summary>
        /// Timer終了
        /// </summary>
        private bool m_isStoped;
        /// <summary>
        /// Stopの呼び出し回数(ループの世代)
        /// </summary>
        private volatile int m_generation;

        /// <summary>
        /// Timer動作中かどうか
        /// </summary>
        public Status IsStarted
        {
            get
            {
                return this.m_isStarted ? Status.Run : Status.Stop;
            }
        }

        /// <summary>
        /// 終了通知ハンドラ
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Stop first so the worker loop sees the stop flag. Only then is the action cleared,
            // and a tick already past the null check can still run the old action.
            this.Stop();

            // Clearing the action makes any later tick a no-op, because HasValueAction skips a
            // null delegate.
            this.ElapsedAction = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// スレッドの実行開始
        /// </summary>
        public void Start()
        {
            // The stop flag is cleared before the task starts; otherwise a Stop followed by Start
            // would end the new loop at once.
            this.m_isStoped = false;
            this.m_isStarted = true;
            int generation = this.m_generation;

            // Each Start launches a separate loop on the thread pool. Calling Start twice without
            // Stop gives two loops that both call the action.
            Task.Run(() =>
            {
                // The first call waits one full Interval, and each later call comes Interval after
                // the previous action returns. The period is therefore Interval plus the action's
                // run time, not a fixed rate.
                Task.Delay(this.Interval).Wait();
                // The flag is read only between waits, so after Stop the loop can still finish its
                // current delay and end without another call. A Stop and Start within one delay
                // also ends the old loop, because its generation no longer matches.
                while (!this.m_isStoped && generation == this.m_generation)
                {
                    // The property is read again on every tick, so a new ElapsedAction takes
                    // effect on the next call without a restart.
                    CommonUtility.HasValueAction(this.ElapsedAction, (x) =>
                    {
                        x();
                    });
                    Task.Delay(this.Interval).Wait();
                }
            });
        }

        /// <summary>
        /// スレッドの実行終了
        /// </summary>
        public void Stop()
        {
            // This only sets flags. It does not wait for the worker loop, which ends after its
            // current delay.
            this.m_isStoped = true;
            this.m_isStarted = false;
            this.m_generation++;
        }
    }
}
