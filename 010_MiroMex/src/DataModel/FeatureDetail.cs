/*
 * Describes one detail entry of a feature: its string values and a collection of struct elements.
 * It also provides a copy method that clones each element separately. Data, Comment, Unit and
 * StructElems raise property-changed events when set, while DataType and Align do not.
 */
using System.Collections.ObjectModel;

namespace MiroMex.DataModel
{
    /// <summary>
    /// クラス：特徴量詳細情報クラス
    /// </summary>
    public class FeatureDetail : DataModelBase
    {
        #region メンバ変数

        private string m_strDataType;
        private string m_strData;
        private string m_strUnit;
        private string m_strComment;
        /// <summary>
        /// Starts as an empty collection, so StructElems is non-null unless a caller sets it to
        /// null.
        /// </summary>
        private ObservableCollection<StructElement> m_structElems = new ObservableCollection<StructElement>();
        private string m_strAlign;

        #endregion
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
        /// データ種別
        /// </summary>
        public string DataType
        {
            get { return m_strDataType; }
            // Unlike Data, Comment and Unit, this setter raises no property-changed event, so
            // bound views aren't told when it changes. Align behaves the same way.
            set
            { 
                m_strDataType = value;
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
        /// 構造体情報
        /// </summary>
        public ObservableCollection<StructElement> StructElems
        {
            get { return m_structElems; }
            set
            { 
                m_structElems = value;
                RaisePropertyChanged("StructElems");
            }
        }

        /// <summary>
        /// DeepCopy
        /// </summary>
        public FeatureDetail DeepCopy()
        {
            // Copies the five strings directly and rebuilds the element list, so the copy and the
            // source share no StructElement instances.
            FeatureDetail fd = new FeatureDetail();
            fd.DataType = this.DataType;
            fd.Data = this.Data;
            fd.Comment = this.Comment;
            fd.Unit = this.Unit;
            fd.Align = this.Align;
            // When StructElems is null, the copy keeps the empty collection from its constructor
            // instead of null.
            if (StructElems != null)
            {
                fd.StructElems = new ObservableCollection<StructElement>();
                foreach (StructElement structElem in StructElems)
                {
                    fd.StructElems.Add(structElem.DeepCopy());
                }
            }
            return fd;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FeatureDetail()
        {

        }
    }
}
