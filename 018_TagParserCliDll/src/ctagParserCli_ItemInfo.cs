/*
 * Wraps a native item record: its item and data type codes, its parent element, its string values
 * and, for structure items, the nested part they hold. An instance either borrows a pointer or
 * allocates and constructs its own block, which DestroyCppPointer later destroys through its Value
 * member and frees. Both GetStringData overloads read through Value's Count and Get, so they see
 * the same strings in the same order. GetStructData and Parent wrap returned pointers in new
 * objects and give null for zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    public class CTagParserCli_ItemInfo : IDisposable
    {
        private unsafe CTAGPARSER_ItemInfo* m_pItemInfo;

        /// <summary>
        /// Keeps the pointer as passed, without copying or checking it.
        /// </summary>
        unsafe public CTagParserCli_ItemInfo(CTAGPARSER_ItemInfo* pItemInfo)
        {
            m_pItemInfo = pItemInfo;
        }

        public unsafe CTagParserCli_ItemInfo()
        {
            CTAGPARSER_ItemInfo* pcTmp;
            // If Construct throws, the block is freed and the exception rethrown, so only a
            // constructed block is ever stored.
            pcTmp = (CTAGPARSER_ItemInfo*)Marshal.AllocHGlobal(sizeof(CTAGPARSER_ItemInfo));
            try
            {
                pcTmp->Construct();
            }
            catch
            {
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                throw;
            }
            m_pItemInfo = pcTmp;
        }

        /// <summary>
        /// CppPointerゲット
        /// </summary>
        unsafe public CTAGPARSER_ItemInfo* GetCppPointer()
        {
            return m_pItemInfo;
        }

        unsafe public void DestroyCppPointer()
        {
            CTAGPARSER_ItemInfo* pcTmp;
            if (null != m_pItemInfo)
            {
                pcTmp = m_pItemInfo;
                // Teardown destroys the Value member, frees the block with FreeHGlobal and clears
                // the field, so repeat calls do nothing; the block must come from AllocHGlobal.
                pcTmp->Value.Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pItemInfo = null;
            }
        }

        /// <summary>
        /// 指定メンバがStructであるか？
        /// </summary>
        unsafe public bool IsStructData()
        {
            bool    bRet = false;
            int ir;

            // All three tests must pass for true: ItemType equal to 4, DataType equal to
            // DATA_TYPE_STRUCT, and a non-null m_Children in Value. For example, ItemType 4 with
            // the struct data type but no children gives false.
            if (4 != m_pItemInfo->ItemType)
            {
                ir = 0;
            }
            else if (CTAGPARSER_ItemInfo.DATA_TYPE_STRUCT != m_pItemInfo->DataType)
            {
                ir = 0;
            }
            else
            {
                ir = ((null != m_pItemInfo->Value.m_Children) ? 1 : 0);
            }

            if (1 == ir)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Struct格納アイテム情報取得
        /// </summary>
        unsafe public CTagParserCli_PartInfo GetStructData()
        {
            CTAGPARSER_PartInfo* pcTmp;
            CTagParserCli_PartInfo cRet = null;

            // The native result is cast to a part pointer; zero gives null, otherwise a new
            // wrapper over the nested part.
            pcTmp = (CTAGPARSER_PartInfo*)m_pItemInfo->GetStructData();
            if (0 != (long)pcTmp)
            {
                cRet = new CTagParserCli_PartInfo(pcTmp);
            }
            return cRet;
        }

        /// <summary>
        /// 文字列データ取得: the item's first string, or "" when it holds none.
        /// </summary>
        unsafe public void GetStringData(ref string strData)
        {
            // Only element 0 is read; an item with Count 0 yields string.Empty, never null.
            strData = (0 < m_pItemInfo->Value.Count) ? m_pItemInfo->Value.Get(0) : string.Empty;
        }

        /// <summary>
        /// 文字列データ取得: adds all the item's strings to the list, in file order.
        /// </summary>
        unsafe public void GetStringData(List<string> strDataList)
        {
            // Count is re-read on each pass, and the list is appended to, not cleared, so earlier
            // contents stay ahead of the new strings.
            for (int i = 0; i < m_pItemInfo->Value.Count; i++)
            {
                strDataList.Add(m_pItemInfo->Value.Get(i));
            }
        }

        public unsafe uint ItemType
        {
            // In the default unchecked context the casts keep the bit pattern, so a uint above
            // int.MaxValue is stored as a negative int and read back as the same uint.
            set { m_pItemInfo->ItemType = (int)value; }
            get { return (uint)m_pItemInfo->ItemType; }
        }

        public unsafe uint DataType
        {
            set { m_pItemInfo->DataType = (int)value; }
            get { return (uint)m_pItemInfo->DataType; }
        }

        public unsafe CTagParserCli_ElemInfo Parent
        {
            // Stores the element's native pointer; a null value throws at the GetCppPointer call.
            set { m_pItemInfo->Parent = value.GetCppPointer(); }
            get
            {
                CTagParserCli_ElemInfo cTmp = null;
                // Each read wraps a non-zero parent pointer in a new element wrapper, or returns
                // null when the pointer is zero.
                ulong uiPointer = (ulong)m_pItemInfo->Parent;

                if (0 != uiPointer)
                {
                    cTmp = new CTagParserCli_ElemInfo((CTAGPARSER_ElemInfo*)uiPointer);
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
            // Dispose(bool) is empty, so the native block outlives Dispose until DestroyCppPointer
            // is called.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
