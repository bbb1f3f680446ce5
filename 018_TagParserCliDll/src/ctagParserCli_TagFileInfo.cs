using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    /// <summary>
    /// Wraps one native tag file record. Dispose, Destruct and DestroyCppPointer each run Destroy
    /// and then FreeHGlobal on the held pointer, so that pointer must come from AllocHGlobal;
    /// Dispose leaves a borrowed record (one handed to the pointer constructor) to its owner.
    /// </summary>
    public class CTagParserCli_TagFileInfo : IDisposable
    {

        private unsafe CTAGPARSER_TagFileInfo* m_pTagFileInfo;

        private readonly bool m_bOwner;


        /// <summary>
        /// Stores the pointer without copying it; the record stays its owner's, so disposing this
        /// wrapper neither destroys nor frees it.
        /// </summary>
        public unsafe CTagParserCli_TagFileInfo(CTAGPARSER_TagFileInfo* pTagFileInfo)
        {
            m_pTagFileInfo = pTagFileInfo;
        }

        public unsafe CTagParserCli_TagFileInfo()
        {
            CTAGPARSER_TagFileInfo* pcTmp;
            pcTmp = (CTAGPARSER_TagFileInfo*)Marshal.AllocHGlobal(sizeof(CTAGPARSER_TagFileInfo));
            try
            {
                pcTmp->Construct();
            }
            catch
            {
                // If Construct throws, the block is freed and the exception rethrown, so the field
                // is set only after construction succeeds.
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                throw;
            }
            m_pTagFileInfo = pcTmp;
            m_bOwner = true;
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        private unsafe void Destruct()
        {
            CTAGPARSER_TagFileInfo* pcTmp;
            if (null != m_pTagFileInfo)
            {
                pcTmp = m_pTagFileInfo;
                // Destroy runs first because it works on the block about to be freed. Nulling the
                // field afterwards makes a repeat call do nothing.
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pTagFileInfo = null;
            }
        }

        /// <summary>
        /// ファイナライズ時の解放処理
        /// </summary>
        private unsafe void ReleaseOnFinalize()
        {
            CTAGPARSER_TagFileInfo* pcTmp;
            if (null != m_pTagFileInfo)
            {
                pcTmp = m_pTagFileInfo;
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pTagFileInfo = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool t)
        {
            CTAGPARSER_TagFileInfo* pcTmp;

            if (!m_bOwner)
            {
                return;
            }

            if (t)
            {
                if (null != m_pTagFileInfo)
                {
                    pcTmp = m_pTagFileInfo;
                    pcTmp->Destroy();
                    Marshal.FreeHGlobal((IntPtr)pcTmp);
                    m_pTagFileInfo = null;
                }
            }
            else
            {
                ReleaseOnFinalize();
            }
        }

        /// <summary>
        /// メモリ解放処理要求
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// CppPointerセット
        /// </summary>
        /// <param name="pTagFileInfo"></param>
        unsafe public void SetCppPointer(CTAGPARSER_TagFileInfo* pTagFileInfo)
        {
            // Replaces the held pointer without releasing the previous one.
            m_pTagFileInfo = pTagFileInfo;
        }

        /// <summary>
        /// CppPointerゲット
        /// </summary>
        unsafe public CTAGPARSER_TagFileInfo* GetCppPointer()
        {
            return m_pTagFileInfo;
        }

        /// <summary>
        /// セクション情報取得: the section of the given label, or null.
        /// </summary>
        unsafe public CTagParserCli_SectionInfo Get(string strSectionLabel)
        {
            CTAGPARSER_SectionInfo* pcTmp;
            CTagParserCli_SectionInfo cRet = null;

            pcTmp = m_pTagFileInfo->Get(strSectionLabel);
            if (null != pcTmp)
            {
                cRet = new CTagParserCli_SectionInfo(pcTmp);
            }
            return cRet;
        }

        unsafe public void DestroyCppPointer()
        {
            CTAGPARSER_TagFileInfo* pcTmp;
            if (null != m_pTagFileInfo)
            {
                pcTmp =m_pTagFileInfo;
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pTagFileInfo = null;
            }
        }
    }
}
