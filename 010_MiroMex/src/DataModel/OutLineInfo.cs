/*
 * Represents one outline entry as a notifying data-contract model: its text, a control ID, add and
 * delete visibility flags, and an edit flag. Only the OutLineData setter sets the edit flag, which
 * IsEdit exposes read-only. Both copy methods rebuild an instance from just the text and the
 * control ID.
 */
using MiroMex.Core;
using System.Runtime.Serialization;

namespace MiroMex.DataModel
{
    /// <summary>
    /// 概略情報
    /// </summary>
    [DataContract]
    public class OutLineInfo : DataModelBase
    {
        #region プロパティ
        /// <summary>
        /// 概略
        /// </summary>
        [DataMember]
        private string m_strOutLineData_;
        public string OutLineData
        {
            get { return m_strOutLineData_; }
            set
            {
                // A change counts as an edit only when a previous value exists and differs. Going
                // from null to "abc" leaves the flag false, while "abc" to "abd" sets it; nothing
                // here clears it back to false.
                if (m_strOutLineData_ != null && m_strOutLineData_ != value)
                {
                    m_bIsEdit = true;
                }
                m_strOutLineData_ = value;
                RaisePropertyChanged("OutLineData");
            }
        }

        /// <summary>
        /// コントロールID
        /// </summary>
        [DataMember]
        private int m_iControlId_;
        public int ControlId
        {
            get { return m_iControlId_; }
            set
            {
                m_iControlId_ = value; RaisePropertyChanged("ControlId");
            }
        }

        /// <summary>
        /// 追加可否
        /// </summary>
        [DataMember]
        private bool m_bControlAddVisivility_;
        public bool ControlAddVisivility
        {
            get { return m_bControlAddVisivility_; }
            set
            {
                m_bControlAddVisivility_ = value; RaisePropertyChanged("ControlAddVisivility");
            }
        }

        /// <summary>
        /// 削除可否
        /// </summary>
        [DataMember]
        private bool m_bControlDelVisivility_;
        public bool ControlDelVisivility
        {
            get { return m_bControlDelVisivility_; }
            set
            {
                m_bControlDelVisivility_ = value; RaisePropertyChanged("ControlDelVisivility");
            }
        }

        /// <summary>
        /// 編集
        /// </summary>
        [DataMember]
        private bool m_bIsEdit;
        /// <summary>
        /// The backing field is a data member, so the edit state survives serialization even though
        /// the property has no setter.
        /// </summary>
        public bool IsEdit
        {
            get 
            {
                return m_bIsEdit;
            }
            
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ディープコピー
        /// </summary>
        public OutLineInfo DeepCopy()
        {
            // Only the text and control ID are copied. The new object's text starts null, so
            // setting it does not mark an edit, and the copy has IsEdit false and both visibility
            // flags false.
            return new OutLineInfo
            {
                OutLineData = this.OutLineData,
                ControlId = this.ControlId
            };
        }

        /// <summary>
        /// ユーザ定義タグに変更
        /// </summary>
        public OutLineInfo ToUserDefinedTag()
        {
            // Builds the same two-field instance as DeepCopy, so IsEdit and both visibility flags
            // come out false.
            return new OutLineInfo
            {
                OutLineData = this.OutLineData,
                ControlId = this.ControlId
            };

        }
        #endregion
    }
}
