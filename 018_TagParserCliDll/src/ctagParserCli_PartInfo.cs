/*
 * Wraps a native part record, exposing its label, comment, part type and parent section, and hands
 * out its elements either one by label or all at once. An instance either borrows a pointer or
 * allocates and constructs its own block, which DestroyCppPointer destroys and frees with
 * FreeHGlobal. Element lookups wrap the native element pointers in new CTagParserCli_ElemInfo
 * objects, each built from a borrowed pointer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    public class CTagParserCli_PartInfo : IDisposable
    {
        private unsafe CTAGPARSER_PartInfo* m_pPartInfo;

        /// <summary>
        /// Keeps the pointer as passed, with no null check.
        /// </summary>
        unsafe public CTagParserCli_PartInfo(CTAGPARSER_PartInfo* pPartInfo)
        {
            m_pPartInfo = pPartInfo;
        }


        public unsafe CTagParserCli_PartInfo()
        {
            CTAGPARSER_PartInfo* pcTmp;

            // Construct must succeed before the pointer is kept; on failure the block is freed and
            // the exception rethrown.
            pcTmp = (CTAGPARSER_PartInfo*)Marshal.AllocHGlobal(sizeof(CTAGPARSER_PartInfo));
            try
            {
                pcTmp->Construct();
            }
            catch
            {
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                throw;
            }
            m_pPartInfo = pcTmp;
        }


        /// <summary>
        /// CppPointerゲット
        /// </summary>
        unsafe public CTAGPARSER_PartInfo* GetCppPointer()
        {
            return m_pPartInfo;
        }

        unsafe public void DestroyCppPointer()
        {
            CTAGPARSER_PartInfo* pcTmp;
            // Nulling the field after FreeHGlobal makes repeat calls do nothing; the pointer must
            // have come from AllocHGlobal.
            if (null != m_pPartInfo)
            {
                pcTmp = m_pPartInfo;
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pPartInfo = null;
            }
        }

        /// <summary>
        /// エレメント情報取得: the element of the given label, or null.
        /// </summary>
        unsafe public CTagParserCli_ElemInfo Get(string strElemLabel)
        {
            CTAGPARSER_ElemInfo* pcTmp;
            CTagParserCli_ElemInfo cRet = null;

            // The managed label goes straight to the native Get; a null pointer back becomes a
            // null return.
            pcTmp = m_pPartInfo->Get(strElemLabel);
            if (null != pcTmp)
            {
                cRet = new CTagParserCli_ElemInfo(pcTmp);
            }
            return cRet;
        }

        /// <summary>
        /// エレメント情報一覧取得: adds every element of the part to the list, in file order.
        /// </summary>
        unsafe public void Get(List<CTagParserCli_ElemInfo> cElemInfoList)
        {
            // Each of the m_Elems.Count entries is cast to an element pointer and wrapped. The
            // list is appended to, so a part with no elements leaves it unchanged.
            for (int i = 0; i < m_pPartInfo->m_Elems.Count; i++)
            {
                cElemInfoList.Add(new CTagParserCli_ElemInfo((CTAGPARSER_ElemInfo*)m_pPartInfo->m_Elems.Get(i)));
            }
        }

        unsafe public string Label
        {
            // Label and Comment each build a new managed string from the native characters on
            // every read.
            get { return new string(m_pPartInfo->Label.GetString()); }
        }

        unsafe public string Comment
        {
            get { return new string(m_pPartInfo->Comment.GetString()); }
        }

        public unsafe uint PartType
        {
            // uint and int are converted with no range check in the default unchecked context, so
            // the bit pattern round-trips.
            set { m_pPartInfo->PartType = (int)value; }
            get { return (uint)m_pPartInfo->PartType; }
        }

        public unsafe CTagParserCli_SectionInfo Parent
        {
            // Passing a null section throws at its GetCppPointer call.
            set { m_pPartInfo->Parent = value.GetCppPointer(); }
            get
            {
                CTagParserCli_SectionInfo cTmp = null;
                // A zero parent pointer gives null; otherwise each read makes a new section
                // wrapper.
                ulong uiPointer = (ulong)m_pPartInfo->Parent;

                if (0 != uiPointer)
                {
                    cTmp = new CTagParserCli_SectionInfo((CTAGPARSER_SectionInfo*)uiPointer);
                }
                return cTmp;
            }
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
            // Dispose(bool) has an empty body, so only DestroyCppPointer releases the native
            // block.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
