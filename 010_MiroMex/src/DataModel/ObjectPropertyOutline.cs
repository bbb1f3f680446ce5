/*
 * Adds a summary text, a list of feature outlines and an image object to ObjectBase, and each of
 * these setters raises a property-changed event.
 */
using System.Collections.Generic;

namespace MiroMex.DataModel
{
    /// <summary>
    /// クラス：オブジェクトのプロパティ情報概要クラス
    /// </summary>
    public class ObjectPropertyOutline : ObjectBase
    {
        /// <summary>
        /// プロパティ
        /// 概要
        /// </summary>
        public string OutLine
        {
            get { return m_strOutLine; }
            set
            { 
                m_strOutLine = value;
                RaisePropertyChanged("OutLine");
            }
        }

        /// <summary>
        /// プロパティ
        /// 特徴量リスト（概要）
        /// </summary>
        public List<FeatureOutline> FeatureOutlineList
        {
            get { return m_lstFeatureOutlineList; }
            set 
            { 
                m_lstFeatureOutlineList = value;
                RaisePropertyChanged("FeatureOutlineList");
            }
        }

        /// <summary>
        /// プロパティ
        /// 画像
        /// </summary>
        public object Image
        {
            get { return m_oImage; }
            set
            {
                m_oImage = value;
                RaisePropertyChanged("Image");
            }
        }

        /// <summary>
        /// DeepCopy
        /// </summary>
        public ObjectPropertyOutline DeepCopy()
        {
            // Returns a new default instance, so OutLine, FeatureOutlineList, Image and every base
            // field are not carried over.
            return new ObjectPropertyOutline();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObjectPropertyOutline()
        {

        }

        #region メンバ変数

        private string m_strOutLine;
        /// <summary>
        /// Starts as null, unlike the collections in the other data classes, so callers must check
        /// it before using it.
        /// </summary>
        private List<FeatureOutline> m_lstFeatureOutlineList;
        private object m_oImage;

        #endregion
    }
}
