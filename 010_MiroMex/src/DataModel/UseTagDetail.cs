namespace MiroMex.DataModel
{
    /// <summary>
    /// オブジェクトに付けた分類(UseTagDetailテーブルの1行)
    /// </summary>
    public class UseTagDetail : DataModelBase
    {
        public long TagID { get; set; }

        public string UpdateDate { get; set; }

        public string UpdateTime { get; set; }

        /// <summary>
        /// Copies only the three properties declared here. The strings are immutable, so sharing
        /// them does not tie the copies together.
        /// </summary>
        public UseTagDetail DeepCopy()
        {
            return new UseTagDetail
            {
                TagID = this.TagID,
                UpdateDate = this.UpdateDate,
                UpdateTime = this.UpdateTime
            };
        }
    }
}
