/*
 * A plain managed record that holds one part's section and part metadata together with its list of
 * tag records, with no native pointers involved. Each property reads and writes its public field
 * directly, so a write through either is seen through the other. The constructor supplies an empty
 * tag list, and Dispose releases nothing because Dispose(bool) has an empty body.
 */
using System;
using System.Collections.Generic;

namespace TagParserCliDll
{
    /// <summary>
    /// 定義ファイル解析Part情報格納構造体
    /// </summary>
    public class STTagParserPartInfo : IDisposable
    {
        /// <summary>セクションタイプ</summary>
        public uint   m_uiSectionType;
        /// <summary>ラベル名</summary>
        public string m_strSectionLabel;
        /// <summary>コメント</summary>
        public string m_strSectionComment;
        /// <summary>Partタイプ</summary>
        public uint   m_uiPartType;
        /// <summary>ラベル名</summary>
        public string m_strPartLabel;
        /// <summary>コメント</summary>
        public string m_strPartComment;
        /// <summary>各パートに存在するTAG情報</summary>
        public List<STTagParserTagInfo>  m_stTagInfoArray;

        /// <summary>
        /// セクションタイプ
        /// </summary>
        public uint SectionType
        {
            get { return m_uiSectionType; }
            set { m_uiSectionType = value; }
        }

        /// <summary>
        /// ラベル名
        /// </summary>
        public string SectionLabel
        {
            // SectionLabel and PartLabel share the same doc text but back separate fields.
            get { return m_strSectionLabel; }
            set { m_strSectionLabel = value; }
        }

        /// <summary>
        /// コメント
        /// </summary>
        public string SectionComment
        {
            get { return m_strSectionComment; }
            set { m_strSectionComment = value; }
        }

        /// <summary>
        /// Partタイプ
        /// </summary>
        public uint PartType
        {
            get { return m_uiPartType; }
            set { m_uiPartType = value; }
        }

        /// <summary>
        /// ラベル名
        /// </summary>
        public string PartLabel
        {
            get { return m_strPartLabel; }
            set { m_strPartLabel = value; }
        }

        /// <summary>
        /// コメント
        /// </summary>
        public string PartComment
        {
            get { return m_strPartComment; }
            set { m_strPartComment = value; }
        }

        /// <summary>
        /// 各パートに存在するTAG情報
        /// </summary>
        public List<STTagParserTagInfo> TagInfoArray
        {
            // Returns the stored list itself, so callers that add to it change this record; the
            // setter accepts null, after which readers get null.
            get { return m_stTagInfoArray; }
            set { m_stTagInfoArray = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public STTagParserPartInfo()
        {
            // Starts with an empty list so TagInfoArray can be appended to without a null check;
            // the string fields stay null until set.
            m_stTagInfoArray = new List<STTagParserTagInfo>();
        }

        /// <summary>
        /// 解放要求
        /// </summary>
        protected virtual void Dispose(bool t)
        {
        }

        /// <summary>
        /// 解放要求
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) is empty, so disposal only suppresses finalization and leaves the tag
            // list as it is.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
