/*
 * Extends FeatureOutline with a list of detail entries, plus a copy method that clones the scalar
 * fields and each detail separately.
 */
using System.Collections.ObjectModel;

namespace MiroMex.DataModel
{
    /// <summary>
    /// クラス：特徴量情報クラス
    /// </summary>
    public class Feature : FeatureOutline
    {
        public ObservableCollection<FeatureDetail> FeatureDetailList
        {
            get { return m_lstFeatureDetail; }
            set
            {
                m_lstFeatureDetail = value;
                RaisePropertyChanged("FeatureDetailList");
            }
        }
        /// <summary>
        /// DeepCopy
        /// </summary>
        public Feature DeepCopy()
        {
            // Only the fields named below are copied, so inherited ObjectBase fields such as
            // ObjectID keep their defaults. When FeatureDetailList is null, the copy keeps the
            // empty list it was created with.
            Feature f = new Feature();
            f.FeatureName = FeatureName;
            f.Category = Category;
            f.DataType = DataType;
            f.Data = Data;
            f.Align = Align;
            f.Comment = Comment;
            f.Unit = Unit;
            if (FeatureDetailList != null)
            {
                f.FeatureDetailList = new ObservableCollection<FeatureDetail>();
                foreach (FeatureDetail detail in FeatureDetailList)
                {
                    // Each detail is cloned through FeatureDetail.DeepCopy, so the two lists share
                    // no entries.
                    f.FeatureDetailList.Add(detail.DeepCopy());
                }
            }

            return f;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Feature()
        {

        }

        #region メンバ変数
        private ObservableCollection<FeatureDetail> m_lstFeatureDetail = new ObservableCollection<FeatureDetail>();
        #endregion
    }
}
