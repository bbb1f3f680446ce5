namespace MiroMex.DataModel
{
    /// <summary>
    /// URL情報
    /// </summary>
    public class URLInfo : DataModelBase
    {
        /// <summary>
        /// Returns a new empty instance; nothing is copied from this one.
        /// </summary>
        public URLInfo DeepCopy()
        {
            return new URLInfo();
        }
    }
}
