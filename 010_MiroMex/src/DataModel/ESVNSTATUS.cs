namespace MiroMex.DataModel
{
    /// <summary>
    /// SVN状態のタイプ
    /// </summary>
    public enum ESVNSTATUS
    {
        /// <summary>
        /// 未検索
        /// </summary>
        TYPE_NON,
        /// <summary>
        /// 変更なし
        /// </summary>
        TYPE_NORMAL,
        /// <summary>
        /// 最新でない
        /// </summary>
        TYPE_OLD,
        /// <summary>
        /// 追加
        /// </summary>
        TYPE_ADD,
        /// <summary>
        /// 削除
        /// </summary>
        TYPE_DELETE,
        /// <summary>
        /// 変更
        /// </summary>
        TYPE_EDIT,
        /// <summary>
        /// 同期エラー
        /// </summary>
        TYPE_COLLISION,
    }
}
