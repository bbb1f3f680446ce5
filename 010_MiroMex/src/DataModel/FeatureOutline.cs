/*
 * Holds the summary strings of one feature, such as its name, category, data type, value,
 * alignment, comment and unit. A copy method duplicates these seven strings only. FeatureName,
 * Data, Comment and Unit raise property-changed events; Category, DataType and Align do not.
 */
namespace MiroMex.DataModel
{
    /// <summary>
    /// クラス：特徴量概要情報クラス
    /// </summary>
    public class FeatureOutline : ObjectPropertyOutline
    {
        #region メンバ変数

        /// <summary>
        /// All of these start as null until a caller sets them.
        /// </summary>
        private string m_strFeatureName;
        private string m_strCategory;
        private string m_strDataType;
        private string m_strData;
        private string m_strAlign;
        private string m_strComment;
        private string m_strUnit;

        #endregion
        /// <summary>
        /// プロパティ
        /// 特徴量名
        /// </summary>
        public string FeatureName
        {
            get { return m_strFeatureName; }
            set
            { 
                m_strFeatureName = value;
                RaisePropertyChanged("FeatureName");
            }
        }

        /// <summary>
        /// プロパティ
        /// カテゴリ
        /// </summary>
        public string Category
        {
            get { return m_strCategory; }
            // No property-changed event is raised here, so a bound view keeps showing the old
            // category until it refreshes for another reason.
            set
            { 
                m_strCategory = value;
            }
        }

        /// <summary>
        /// プロパティ
        /// データ種別
        /// </summary>
        public string DataType
        {
            get { return m_strDataType; }
            set
            { 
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
        /// 整列順
        /// </summary>
        public string Align
        {
            get { return m_strAlign; }
            set
            { 
                m_strAlign = value;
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
                RaisePropertyChanged("Comment");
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
        /// DeepCopy
        /// </summary>
        public FeatureOutline DeepCopy()
        {
            // Sharing the strings is enough because strings are immutable. Fields from
            // ObjectPropertyOutline and ObjectBase are not copied. Because DeepCopy is not
            // virtual, a call made through an ObjectPropertyOutline or ObjectBase reference runs
            // that type's DeepCopy instead of this one.
            FeatureOutline featureOutline = new FeatureOutline()
            {
                FeatureName = this.FeatureName,
                Category = this.Category,
                DataType = this.DataType,
                Data = this.Data,
                Align = this.Align,
                Comment = this.Comment,
                Unit = this.Unit
            };

            return featureOutline;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FeatureOutline()
        {

        }
    }
}
