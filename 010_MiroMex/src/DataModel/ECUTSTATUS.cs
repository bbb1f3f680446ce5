namespace MiroMex.DataModel
{
    /// <summary>
    /// カット状態のタイプ
    /// </summary>
    public enum ECUTSTATUS
    {
        /// <summary>
        /// 未検索
        /// </summary>
        TYPE_NON,
        /// <summary>
        /// カット
        /// </summary>
        TYPE_CUT,
        /// <summary>
        /// 貼り付け
        /// </summary>
        TYPE_PASTE,
    }
}
