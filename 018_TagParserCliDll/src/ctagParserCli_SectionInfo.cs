/*
 * Wraps a native section record behind a managed object. The parameterless constructor allocates
 * the record with AllocHGlobal and constructs it, so this wrapper owns it. The pointer constructor
 * only borrows a record, as Get on a tag file does. DestroyCppPointer destroys and frees the
 * record, and Dispose does not. Get, Label, Comment, SectionType and Parent all read through the
 * held pointer, so they need it to be non-null.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    public class CTagParserCli_SectionInfo : IDisposable
    {
        private unsafe CTAGPARSER_SectionInfo* m_pSectionInfo;

        public unsafe CTagParserCli_SectionInfo(CTAGPARSER_SectionInfo* pSectionInfo)
        {
            m_pSectionInfo = pSectionInfo;
        }

        public unsafe CTagParserCli_SectionInfo()
        {
            CTAGPARSER_SectionInfo* pcTmp;
            // The block is raw and uninitialized until Construct runs on it.
            pcTmp = (CTAGPARSER_SectionInfo*)Marshal.AllocHGlobal(sizeof(CTAGPARSER_SectionInfo));
            try
            {
                pcTmp->Construct();
            }
            catch
            {
                // If Construct throws, the block is freed so it does not leak, and the exception
                // is rethrown with the field left unset.
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                throw;
            }
            m_pSectionInfo = pcTmp;
        }


        /// <summary>
        /// CppPointerゲット
        /// </summary>
        unsafe public CTAGPARSER_SectionInfo* GetCppPointer()
        {
            return m_pSectionInfo;
        }

        unsafe public void DestroyCppPointer()
        {
            CTAGPARSER_SectionInfo* pcTmp;
            // Once the pointer is nulled, later calls do nothing, so the record is never destroyed
            // or freed twice.
            if (null != m_pSectionInfo)
            {
                pcTmp = m_pSectionInfo;
                pcTmp->Destroy();
                Marshal.FreeHGlobal((IntPtr)pcTmp);
                m_pSectionInfo = null;
            }
        }

        /// <summary>
        /// Part情報取得: the part of the given label, or null.
        /// </summary>
        unsafe public CTagParserCli_PartInfo Get(string strPartLabel)
        {
            CTAGPARSER_PartInfo* pcTmp;
            CTagParserCli_PartInfo cRet = null;

            // The part stays the section's, and the returned wrapper only borrows it.
            pcTmp = m_pSectionInfo->Get(strPartLabel);
            if (null != pcTmp)
            {
                cRet = new CTagParserCli_PartInfo(pcTmp);
            }
            return cRet;
        }

        public unsafe string Label
        {
            // Each read copies the native text into a new managed string.
            get { return new string(m_pSectionInfo->Label.GetString()); }
        }

        public unsafe string Comment
        {
            get { return new string(m_pSectionInfo->Comment.GetString()); }
        }

        public unsafe uint SectionType
        {
            // In an unchecked context the cast keeps the bits, so 4294967295 is stored as -1 and
            // read back as 4294967295.
            set { m_pSectionInfo->SectionType = (int)value; }
            get { return (uint)m_pSectionInfo->SectionType; }
        }

        public unsafe CTagParserCli_TagFileInfo Parent
        {
            // Only the parent's pointer is stored, without taking ownership, and a null value
            // throws here.
            set { m_pSectionInfo->Parent = value.GetCppPointer(); }
            get
            {
                CTagParserCli_TagFileInfo cTmp = null;
                ulong uiPointer = (ulong)m_pSectionInfo->Parent;

                if (0 != uiPointer)
                {
                    // Each read builds a new wrapper around the same parent record, which the
                    // wrapper only borrows. A zero parent gives null.
                    cTmp = new CTagParserCli_TagFileInfo((CTAGPARSER_TagFileInfo*)uiPointer);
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
            // Dispose(bool) is empty here, so this leaves the native record in place.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
