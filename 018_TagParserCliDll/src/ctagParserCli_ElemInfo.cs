/*
 * Wraps a pointer to a native element record and exposes its label, its parent part and lookups of
 * its items as managed objects. An instance either borrows a pointer handed to it or allocates and
 * constructs its own block in unmanaged memory, which DestroyCppPointer tears down and frees with
 * FreeHGlobal. Each item lookup and each Parent read builds a fresh wrapper around the pointer the
 * native side returns, and yields null when that pointer is zero.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    public class CTagParserCli_ElemInfo : IDisposable
    {
        private unsafe CTAGPARSER_ElemInfo* m_pElemInfo;
        private uint   m_uiElemTest;

        /// <summary>
        /// Keeps the pointer as given, with no copy and no null check, so the members that
        /// dereference it need a non-null pointer.
        /// </summary>
        unsafe public CTagParserCli_ElemInfo(CTAGPARSER_ElemInfo* pElemInfo)
        {
            m_pElemInfo = pElemInfo;
        }

        public unsafe CTagParserCli_ElemInfo()
        {
            CTAGPARSER_ElemInfo* pcTmp;
            // Construct runs before the pointer is stored; if it throws, the block is freed and
            // the exception rethrown, so a failed constructor leaves no allocation behind.
            pcTmp = (CTAGPARSER_ElemInfo*)Marshal.AllocHGlobal(sizeof(CTAGPARSER_ElemInfo));
            try
            {
                pcTmp->Construct();
            }
            catch
            {
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                throw;
            }
            m_pElemInfo = pcTmp;
        }


        /// <summary>
        /// CppPointerゲット
        /// </summary>
        unsafe public CTAGPARSER_ElemInfo* GetCppPointer()
        {
            return m_pElemInfo;
        }

        /// <summary>
        /// Destroys and frees the block, then nulls the field, so a second call does nothing. The
        /// free uses FreeHGlobal, so the pointer must come from AllocHGlobal, as the parameterless
        /// constructor's does.
        /// </summary>
        unsafe public void DestroyCppPointer()
        {
            CTAGPARSER_ElemInfo* pcTmp;
            if (null != m_pElemInfo)
            {
                pcTmp = m_pElemInfo;
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pElemInfo = null;
            }
        }

        /// <summary>
        /// アイテム情報取得
        /// </summary>
        unsafe public CTagParserCli_ItemInfo Get(uint uiItemType, bool bCreate)
        {
            CTAGPARSER_ItemInfo* pcTmp;
            CTagParserCli_ItemInfo cRet = null;
            bool tmp1; int tmp2 = 0;

            // bCreate becomes the native int flag: true passes 1 and false passes 0, the same 0
            // that the single-argument overload always sends.
            tmp1 = true;
            if (tmp1 == bCreate)
            {
                tmp2 = 1;
            }

            pcTmp = m_pElemInfo->Get(uiItemType, tmp2);
            // A zero pointer from the native lookup becomes a null return rather than a wrapper.
            if (0 != (long)pcTmp)
            {
                cRet = new CTagParserCli_ItemInfo(pcTmp);
            }
            return cRet;
        }

        /// <summary>
        /// アイテム情報取得
        /// </summary>
        unsafe public CTagParserCli_ItemInfo Get(uint uiItemType)
        {
            CTAGPARSER_ItemInfo* pcTmp;
            CTagParserCli_ItemInfo cRet = null;
            pcTmp = m_pElemInfo->Get(uiItemType, 0);

            if (0 != (long)pcTmp)
            {
                cRet = new CTagParserCli_ItemInfo(pcTmp);
            }
            return cRet;
        }

        unsafe public string Label
        {
            // Each read copies the native label characters into a new managed string.
            get { return new string(m_pElemInfo->Label.GetString()); }
        }

        public unsafe CTagParserCli_PartInfo Parent
        {
            // Stores the part's native pointer; passing null throws NullReferenceException at the
            // GetCppPointer call.
            set { m_pElemInfo->Parent = value.GetCppPointer(); }
            get
            {
                CTagParserCli_PartInfo cTmp = null;
                // The pointer is tested as a ulong; each read returns a new wrapper, so two reads
                // give distinct objects over the same native part.
                ulong uiPointer = (ulong)m_pElemInfo->Parent;

                if (0 != uiPointer)
                {
                    cTmp = new CTagParserCli_PartInfo((CTAGPARSER_PartInfo*)uiPointer);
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
            // Dispose(bool) has an empty body here, so Dispose releases no native memory; only
            // DestroyCppPointer frees it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
