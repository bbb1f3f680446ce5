/*
 * Holds a result record with a return code, an object name, a registered category count and a
 * category name, as plain properties with no change notification.
 */
namespace MiroMex.DataModel
{
    /// <summary>
    /// リターン系UserControlバインディングクラス
    /// </summary>
    public class ReturnInfo
    {
        private string m_strObjectName;
        private uint m_uiReturnCode;
        private int m_iRegisteredCategoryCount;
        private string m_strCategoryName;

        /// <summary>
        /// プロパティ
        /// リターンコード
        /// 初期値1(成功となる)
        /// </summary>
        public uint uiReturnCode
        {
            get { return m_uiReturnCode; }
            set { m_uiReturnCode = value; }
        }

        /// <summary>
        /// プロパティ
        /// オブジェクト名
        /// </summary>
        public string strObjectName
        {
            get { return m_strObjectName; }
            set { m_strObjectName = value; }
        }

        /// <summary>
        /// プロパティ
        /// 登録されているカテゴリの個数
        /// </summary>
        public int iRegisteredCategoryCount
        {
            get { return m_iRegisteredCategoryCount; }
            set { m_iRegisteredCategoryCount = value; }
        }

        /// <summary>
        /// プロパティ
        /// カテゴリ名
        /// </summary>
        public string strCategoryName
        {
            get { return m_strCategoryName; }
            set { m_strCategoryName = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReturnInfo()
        {
            // Only these two are set, so iRegisteredCategoryCount starts at 0 and strCategoryName
            // starts as null.
            uiReturnCode = 1;
            strObjectName = string.Empty;
        }
    }
}
