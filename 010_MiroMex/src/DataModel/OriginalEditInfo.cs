/*
 * Pairs a status from common.EORIGINALINFOSTATUS with an ObjectDetail for serialization; it has no
 * base class, and its setters raise no change notification.
 */
using MiroMex.Core;
using MiroMex.Def;
using System.Runtime.Serialization;

namespace MiroMex.DataModel
{
    [DataContract]
    public class OriginalEditInfo
    {
        /// <summary>
        /// ステータス
        /// </summary>
        [DataMember]
        private common.EORIGINALINFOSTATUS m_eStatus;
        public common.EORIGINALINFOSTATUS Status
        {
            get { return m_eStatus; }
            set { m_eStatus = value; }
        }

        /// <summary>
        /// 版
        /// </summary>
        [DataMember]
        private ObjectDetail m_odObjectItem;
        public ObjectDetail ObjectItem
        {
            get { return m_odObjectItem; }
            set { m_odObjectItem = value; }
        }
        #region メソッド
        /// <summary>
        /// ディープコピー
        /// </summary>
        public OriginalEditInfo DeepCopy()
        {
            // The enum status is copied by value and ObjectItem is duplicated through its own
            // DeepCopy, so ObjectItem must not be null when this is called.
            return new OriginalEditInfo
            {
                Status =
                this.Status,
                ObjectItem = this.ObjectItem.DeepCopy(),
            };

        }
        #endregion
    }
}
