/*
 * A plain managed record of one tag's attributes: label, name, category, data type, unit,
 * alignment and comment as strings, plus a list of data values. Each property passes straight
 * through to its public field. The constructor creates the data list and leaves every string null
 * until assigned, and disposal releases nothing because Dispose(bool) is empty.
 */
using System;
using System.Collections.Generic;

namespace TagParserCliDll
{
    /// <summary>
    /// 定義ファイル解析Tag情報格納構造体
    /// </summary>
    public class STTagParserTagInfo : IDisposable
    {
        /// <summary>変数名</summary>
        public string m_strLabel;
        /// <summary>ローカル名</summary>
        public string m_strName;
        /// <summary>項目区分</summary>
        public string m_strCategory;
        /// <summary>項目データ型</summary>
        public string m_strDataType;
        /// <summary>項目配列</summary>
        public List<string> m_strDataArray;
        /// <summary>単位</summary>
        public string m_strUnit;
        /// <summary>境界合わせ指定値</summary>
        public string m_strAlign;
        /// <summary>コメント</summary>
        public string m_strComment;

        /// <summary>
        /// 変数名
        /// </summary>
        public string Label
        {
            get { return m_strLabel; }
            set { m_strLabel = value; }
        }

        /// <summary>
        /// ローカル名
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// 項目区分
        /// </summary>
        public string Category
        {
            get { return m_strCategory; }
            set { m_strCategory = value; }
        }

        /// <summary>
        /// 項目データ型
        /// </summary>
        public string DataType
        {
            get { return m_strDataType; }
            set { m_strDataType = value; }
        }

        /// <summary>
        /// 項目配列
        /// </summary>
        public List<string> DataArray
        {
            // Hands back the list object itself, not a copy, so adding to the result changes this
            // record; assigning null here makes later reads null.
            get { return m_strDataArray; }
            set { m_strDataArray = value; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit
        {
            get { return m_strUnit; }
            set { m_strUnit = value; }
        }

        /// <summary>
        /// 境界合わせ指定値
        /// </summary>
        public string Align
        {
            // Align is kept as text, with no parsing or checking of its value.
            get { return m_strAlign; }
            set { m_strAlign = value; }
        }

        /// <summary>
        /// コメント
        /// </summary>
        public string Comment
        {
            get { return m_strComment; }
            set { m_strComment = value; }
        }

        public STTagParserTagInfo()
        {
            // DataArray begins empty, so callers can append values at once.
            m_strDataArray = new List<string>();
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
            // Nothing is freed; the call only tells the GC to skip finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
