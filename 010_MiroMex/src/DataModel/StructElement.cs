/*
 * Holds one struct element: its data type, value, unit and comment as strings. A copy method
 * duplicates all four. Only Data and Unit raise property-changed events when set.
 */
namespace MiroMex.DataModel
{
    /// <summary>
    /// クラス：構造体要素情報クラス
    /// </summary>
    public class StructElement : DataModelBase
    {
        /// <summary>
        /// プロパティ
        /// データ種別
        /// </summary>
        public string DataType
        {
            get { return m_strDataType; }
            set
            { 
                // No property-changed event is raised here, and the same holds for Comment.
                m_strDataType = value;
            }
        }

        /// <summary>
        /// プロパティ
        /// 値
        /// </summary>
        public string Data
        {
            get { return m_strData; }
            set
            {
                m_strData = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// プロパティ
        /// 単位
        /// </summary>
        public string Unit
        {
            get { return m_strUnit; }
            set
            {
                m_strUnit = value;
                RaisePropertyChanged("Unit");
            }
        }

        /// <summary>
        /// プロパティ
        /// コメント
        /// </summary>
        public string Comment
        {
            get { return m_strComment; }
            set
            {
                m_strComment = value;
            }
        }

        /// <summary>
        /// DeepCopy
        /// </summary>
        public StructElement DeepCopy()
        {
            // All four strings are copied, and since strings are immutable, sharing them is
            // enough. State inherited from DataModelBase is not carried over.
            StructElement structElem = new StructElement()
            {
                DataType = this.DataType,
                Data = this.Data,
                Unit = this.Unit,
                Comment = this.Comment
            };

            return structElem;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StructElement()
        {

        }

        #region メンバ変数

        /// <summary>
        /// Each of these starts as null until a caller sets it.
        /// </summary>
        private string m_strDataType;
        private string m_strData;
        private string m_strUnit;
        private string m_strComment;

        #endregion
    }
}
