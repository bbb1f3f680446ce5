/*
 * Runs one function per key as a separate Task<TResult>, stored by key so callers can later fetch
 * each result, wait for all of them, or cancel. Run and RunCancelable both pass through
 * RunProcess, which builds an unstarted task for every key from the constructor's list and then
 * calls RunTasks to start them from a background Task.Run. In Serial mode each task is waited on
 * before the next one starts; in the other modes the tasks are only started. One
 * CancellationTokenSource is shared by all tasks. IsStarted gates the flow: a second run is
 * ignored, and Cancel, GetResult and Wait return early until a run has begun.
 */
using MiroMex.Core;
using MiroMex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiroMex.AsyncLibrary
{
    public sealed class FunctionTasksManager<TKey, TResult> : FENREVIAClassBase
    {
        #region Properties
        /// <summary>
        /// Set once in the constructor and Serial unless the two-argument constructor passes
        /// another value. Only Serial makes RunTasks wait on each task, and only Parallel switches
        /// the key sequence to AsParallel.
        /// </summary>
        private readonly RunModeType m_runMode;
        public bool IsStarted { get; private set; }
        #endregion //Properties

        #region FieldValue
        /// <summary>
        /// Holds a copy of the constructor's sequence, so later changes to the caller's collection
        /// don't change which keys run. Dictionary.Add throws on a duplicate key, so each key
        /// should appear once.
        /// </summary>
        private readonly List<TKey> m_keys = new List<TKey>();
        private readonly Dictionary<TKey, Task<TResult>> m_tasks = new Dictionary<TKey,Task<TResult>>();
        /// <summary>
        /// Shared by every task the manager creates, so a single Cancel reaches every task whose
        /// function has not yet begun.
        /// </summary>
        private readonly CancellationTokenSource m_cancelTokenSource = new CancellationTokenSource();
        #endregion //FieldValue

        #region Constructor
        public FunctionTasksManager(IEnumerable<TKey> keys)
        {
            // AddRange enumerates the keys immediately, and a null sequence throws here.
            m_keys.AddRange(keys);
            m_runMode = RunModeType.Serial;
        }

        public FunctionTasksManager(IEnumerable<TKey> keys, RunModeType runMode)
        {
            m_keys.AddRange(keys);
            m_runMode = runMode;
        }
        #endregion //Constructor

        #region Dispose処理
        protected override void Dispose(bool disposing)
        {
            m_keys.Clear();
            base.Dispose(disposing);
        }
        #endregion //Dispose処理

        #region PublicMethod
        /// <summary>
        /// 全要素を一括で実行
        /// </summary>
        /// <param name="function">要素実行する順次実行する関数</param>
        public void Run(Func<TKey, TResult> function)
        {
            RunProcess(function);
        }

        /// <summary>
        /// 全要素を一括でキャンセルは可能
        /// </summary>
        /// <param name="function">要素実行する順次実行する関数</param>
        public void RunCancelable(Func<TKey, CancellationToken, TResult> function)
        {
            // Wraps the two-argument function by capturing the shared token, so RunProcess handles
            // both entry points the same way. The function can also poll the token to stop partway
            // through.
            Func<TKey, TResult> func = k => function(k, m_cancelTokenSource.Token);
            RunProcess(func);
        }

        private void RunProcess(Func<TKey, TResult> function)
        {
            // Once started, a manager ignores further runs, so each instance runs its keys only
            // once.
            if (IsStarted)
            {
                return;
            }

            InitializeTasks();
            // The tasks are built cold, with new Task rather than Task.Run, so none of them runs
            // before RunTasks calls Start.
            CollectionUtility.ForEach(m_keys, x => m_tasks.Add(x, CreateTask(x, function, m_cancelTokenSource.Token)));
            RunTasks();
        }

        private void InitializeTasks()
        {
            m_tasks.Clear();
        }

        private Task<TResult> CreateTask(TKey key,Func<TKey,TResult> function,CancellationToken token)
        {
            // The token is checked only before the function starts. A job that is cancelled before
            // it begins completes with default(TResult) rather than Canceled. A job that throws
            // ends Faulted. A cancelled result looks the same as a real default value.
            Func<TResult> task = new Func<TResult>(() =>
                {
                    return (!token.IsCancellationRequested) ? function(key) : default(TResult);
                });

            // The Task constructor creates the task in the Created state, and RunTasks is what
            // starts it.
            return new Task<TResult>(task);
        }

        private void RunTasks()
        {
            // The loop runs on a thread-pool task that nobody awaits, so Run returns at once even
            // in Serial mode. Callers block with Wait or GetResult instead.
            Task.Run(() => CollectionUtility.ForEach(GetExexuteKeys(), x =>
                {
                    m_tasks[x].Start();

                    if (RunModeType.Serial == m_runMode)
                    {
                        try
                        {
                            // Waiting here keeps the next key from starting until this one ends.
                            // The AggregateException from a task that threw is swallowed so that
                            // one failing key doesn't stop the keys after it.
                            m_tasks[x].Wait();
                        }
                        catch (AggregateException)
                        {
                        }
                    }
                }));
            // Set right after scheduling, so IsStarted can be true before any task has been
            // started. Wait handles this because it treats a task still in the Created state as
            // unfinished.
            IsStarted = true;
        }

        private IEnumerable<TKey> GetExexuteKeys()
        {
            // Every mode except Parallel, Serial included, walks the keys in list order.
            return (RunModeType.Parallel != m_runMode) ? m_keys.AsEnumerable() : m_keys.AsParallel();
        }

        public void Cancel()
        {
            if (!IsStarted)
            {
                return;
            }
            // This only stops tasks whose function has not started yet, plus any function that
            // reads the token through RunCancelable.
            m_cancelTokenSource.Cancel();
        }

        public Tuple<TResult, FunctionTaskResultType> GetResult(TKey key, int millisecondsTimeout = Timeout.Infinite)
        {
            if (!IsStarted)
            {
                return Tuple.Create(default(TResult), FunctionTaskResultType.NoStart);
            }

            try
            {
                // This returns Started, not Success, for a key that is unknown, Canceled or
                // Faulted. A task ends Faulted when its job throws.
                if (!m_tasks.ContainsKey(key) || m_tasks[key].IsCanceled || m_tasks[key].IsFaulted)
                {
                    return Tuple.Create(default(TResult), FunctionTaskResultType.Started);
                }
                // Example: if the timeout is 100 and the task is still running after 100 ms, Wait
                // returns false and the tuple is (default, Timeout). The task keeps running, and a
                // later call can still return Success.
                return (m_tasks[key].Wait(millisecondsTimeout)) ? Tuple.Create(m_tasks[key].Result, FunctionTaskResultType.Success) : Tuple.Create(default(TResult), FunctionTaskResultType.Timeout);
            }
            catch
            {
                // Wait throws when the task faults during the wait, and that case is reported as
                // Error.
                return Tuple.Create(default(TResult), FunctionTaskResultType.Error);
            }
        }

        public bool Wait(int millisecondsTimeout = Timeout.Infinite)
        {
            if (!IsStarted)
            {
                return true;
            }

            // Tasks already in one of these final states are skipped, so WaitAll blocks only on
            // the rest. A task that has never been started is still waited on.
            IEnumerable<TaskStatus> compStatus = new[] { TaskStatus.RanToCompletion, TaskStatus.Faulted, TaskStatus.Canceled };
            var uncomps = m_keys.Where(x => m_tasks.ContainsKey(x)).Select(x => m_tasks[x])
                              .Where(x => !compStatus.Any(s => s == x.Status));
            if (!uncomps.Any())
            {
                return true;
            }

            try
            {
                // WaitAll throws if any task it waits on has faulted, and then this method returns
                // false even when every task has finished.
                return Task.WaitAll(uncomps.ToArray(), millisecondsTimeout);
            }
            catch { return false; }
        }
        #endregion //PublicMethod
    }
}
