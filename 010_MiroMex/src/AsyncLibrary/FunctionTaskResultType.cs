namespace MiroMex.AsyncLibrary
{
    /// <summary>
    /// 非同期処理の実行状態　
    /// </summary>
    public enum FunctionTaskResultType
    {
        /// <summary>
        /// スタート前
        /// </summary>
        NoStart,
        /// <summary>
        /// 実行中
        /// </summary>
        Started,
        /// <summary>
        /// タイムアウト
        /// </summary>
        Timeout,
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// エラー発生
        /// </summary>
        Error,
    }
}
