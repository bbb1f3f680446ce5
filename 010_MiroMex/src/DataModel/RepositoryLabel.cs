/*
 * Adds a repository ID and a repository name to ObjectBase, as plain properties that raise no
 * property-changed events.
 */
namespace MiroMex.DataModel
{
    /// <summary>
    /// リポジトリラベル情報クラス
    /// </summary>
    public class RepositoryLabel : ObjectBase
    {
        #region メンバ変数

        private uint m_uiRepositoryID;
        private string m_strRepositoryName;

        #endregion //メンバ変数

        #region プロパティ

        /// <summary>
        /// リポジトリID
        /// </summary>
        public uint RepositoryID
        {
            get { return m_uiRepositoryID; }
            set { m_uiRepositoryID = value; }
        }

        /// <summary>
        /// リポジトリ名
        /// </summary>
        public string RepositoryName
        {
            get { return m_strRepositoryName; }
            set { m_strRepositoryName = value; }
        }

        #endregion //プロパティ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RepositoryLabel()
        {
        }
    }
}
