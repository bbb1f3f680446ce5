namespace MiroMex.AsyncLibrary
{
    /// <summary>
    /// FunctionTaskの処理モード
    /// </summary>
    public enum RunModeType
    {
        /// <summary>
        /// 直列処理
        /// </summary>
        Serial,
        /// <summary>
        /// 並列処理
        /// </summary>
        Parallel,
    }
}
