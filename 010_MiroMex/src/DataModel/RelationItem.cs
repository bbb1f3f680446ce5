namespace MiroMex.DataModel
{
    /// <summary>
    /// 関連項目
    /// </summary>
    public class RelationItem : DataModelBase
    {
        /// <summary>
        /// Returns a new empty instance; nothing is copied from this one.
        /// </summary>
        public RelationItem DeepCopy()
        {
            return new RelationItem();
        }
    }
}
